/*
 * Process-wide static key-value store: setting a key overwrites its value, and reading an absent
 * key returns the given default.
 */
using System;
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	public class SceneStateUtils
	{
				
		// Private constructor prevents instances from being created		
		private SceneStateUtils ()
		{
		}
		
		
		#region 	Variaveis est√°ticas
	
		static Dictionary<String, object> sceneSate = new Dictionary<String, object>();
				
		#endregion
		

		
		public static void SetSceneState(String key, object o) {
			sceneSate[key] = o;
		}
		
		public static object GetSceneState(String key, Object defaultValue) {
			if(sceneSate.ContainsKey(key))
				return sceneSate[key];
			return defaultValue;
		}
		
	
	}
}
