/*
 * Abstract contract for keyboard controllers: check whether the input is correct, clear it, and
 * run the next action.
 */
using UnityEngine;



namespace Syvelix.BravaVo
{
    public abstract class KeyboarController
    {
        public abstract bool IsCorrect();
		
		public abstract void Clean();
		
		public abstract void NextAction();
    }
}
