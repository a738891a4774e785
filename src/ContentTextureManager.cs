/*
 * Holds the per-country content scene names and hands out fresh copies of three configured
 * subscription popup sprites. The component registers itself as a static instance in Awake and
 * survives scene loads, so the static getters work from any scene once it has woken; before that
 * they return null. Each getter clones the matching prefab sprite, and the caller places the copy.
 * GetContentSceneName maps a location group string to a scene name, falling back to the US scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContentTextureManager : MonoBehaviour {
	
	public static string ContentAUSceneName = "ContentAU";
	public static string ContentBRSceneName = "ContentBR";
	public static string ContentCASceneName = "ContentCA";
	public static string ContentDESceneName = "ContentDE";
	public static string ContentESSceneName = "ContentES";
	public static string ContentFRSceneName = "ContentFR";
	public static string ContentGBSceneName = "ContentGB";
	public static string ContentUSSceneName = "ContentUS";

	public static string ContentLATAMSceneName = "ContentLATAM";
	
	public UISprite _purpleSubscriptionPopupContentTexture;
	public UISprite _whiteSubscriptionPopupContentTexture;
	public UISprite _orangeSubscriptionPopupContentTexture;

	/// <summary>
	/// Set by the last component to run Awake; null until then, which the static getters check.
	/// </summary>
	private static ContentTextureManager _instance;
	
	public static UISprite GetPurpleSubscriptionPopupContentTexture() {
		
		if(_instance == null) {
			return null;
		}
		
		return _instance.InstantiatePurpleSubscriptionPopupContentTexture();
	}
	
	public static UISprite GetWhiteSubscriptionPopupContentTexture() {
		
		if(_instance == null) {
			return null;
		}
		
		return _instance.InstantiateWhiteSubscriptionPopupContentTexture();
	}
	
	public static UISprite GetOrangeSubscriptionPopupContentTexture() {
		
		if(_instance == null) {
			return null;
		}
		
		return _instance.InstantiateOrangeSubscriptionPopupContentTexture();
	}
	
	public static string GetContentSceneName (string locationGroup) {
		
		// Rebuilt on every call; keys are the ToString form of each LocationGroup value, so
		// callers must pass that same string. For example, LocationGroup.Brazil.ToString() yields
		// "ContentBR", while any unlisted string yields ContentUSSceneName.
		Dictionary<string, string> contentLocation = new Dictionary<string, string> ();
		contentLocation.Add(LocationGroup.Australia.ToString(), ContentAUSceneName);
		contentLocation.Add (LocationGroup.Brazil.ToString (), ContentBRSceneName);
		contentLocation.Add (LocationGroup.Canada.ToString (), ContentCASceneName);
		contentLocation.Add (LocationGroup.Germany.ToString (), ContentDESceneName);
		contentLocation.Add (LocationGroup.Spain.ToString (), ContentESSceneName);
		contentLocation.Add (LocationGroup.France.ToString (), ContentFRSceneName);
		contentLocation.Add (LocationGroup.UnitedStates.ToString (), ContentUSSceneName);
		contentLocation.Add (LocationGroup.GreatBritain.ToString (), ContentGBSceneName);
		contentLocation.Add (LocationGroup.LatinAmerica.ToString (), ContentLATAMSceneName);
		
		if (contentLocation.ContainsKey (locationGroup)) {
			return contentLocation [locationGroup];
		} else {
			return ContentUSSceneName;
		}
	}
	
	/// <summary>
	/// Clones the prefab's whole GameObject and returns the UISprite on the copy, so each call adds
	/// another object to the scene; copies are never reused.
	/// </summary>
	UISprite InstantiateTexture (UISprite prefab) {
		
		//Instantiate the prefab and get its texture attached (sprite)
		GameObject copy = Instantiate(prefab.gameObject) as GameObject;
		UISprite texture = copy.GetComponent<UISprite>();
		
		return texture;
	}
	
	public UISprite InstantiatePurpleSubscriptionPopupContentTexture () {
		return InstantiateTexture(_purpleSubscriptionPopupContentTexture);
	}
	
	public UISprite InstantiateWhiteSubscriptionPopupContentTexture () {
		return InstantiateTexture(_whiteSubscriptionPopupContentTexture);
	}
	
	public UISprite InstantiateOrangeSubscriptionPopupContentTexture () {
		return InstantiateTexture(_orangeSubscriptionPopupContentTexture);
	}
	
	void Awake () {
		
		//Crosses scenes
		_instance = this;
		// Keeps this object alive across scene loads so _instance stays valid after a scene
		// change.
		DontDestroyOnLoad(this);
	}
}
