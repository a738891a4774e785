// What the subscription popups hold beyond their own fields (Popups.Build makes them): each button's collider, which the phone and PIN popups switch off
// while the carrier answers, and the Orange popups' keypads, whose Key buttons type into the popup's number or PIN labels.
using UnityEngine;

namespace Host
{
	public static class SubscriptionPopups
	{
		public static void Build(WindowsManager w) => EngineLoop.Prefab(() =>
		{
			var phone = w._carrierBillingPhoneInputOrangePopupPrefab.GetComponent<CarrierBillingPhoneInputOrangePopup>();
			var pin = w._carrierBillingPinInputOrangePopupPrefab.GetComponent<CarrierBillingPinInputOrangePopup>();
			Keypad(phone._keyboard, Key.KeyboardMode.Phone, phone._hint, k => { k._ddd = phone._ddd; k._phone = phone._phone; });
			Keypad(pin._keyboard, Key.KeyboardMode.PinCode, pin._hint, k => k._pinCode = pin._pinCode);
			foreach (var p in new[] { w._carrierBillingPhoneInputBluePopupPrefab.GetComponent<ProductPrefabLinkTool>()._prefabToLink, w._carrierBillingPhoneInputOrangePopupPrefab,
				w._carrierBillingPinInputBluePopupPrefab, w._carrierBillingPinInputOrangePopupPrefab })
				foreach (var c in p.GetComponentsInChildren<Clickable>(true)) c.gameObject.AddComponent<BoxCollider>();
			return null;
		});

		// Digits 1-9 and 0 in rows of three, then the delete key (an empty input), each a button with its collider.
		static void Keypad(GameObject keyboard, Key.KeyboardMode mode, UILabel hint, System.Action<Key> labels)
		{
			var panel = keyboard.GetComponentInParent<UIPanel>();
			int i = 0;
			foreach (var input in new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "" })
			{
				var k = Scenes.Add<Key>(keyboard, "Key" + (input == "" ? "Delete" : input), 120f * (i % 3), -100f * (i++ / 3));
				k._keyboardMode = mode;
				k._input = input;
				k._panel = panel;
				k._hint = hint;
				k.gameObject.AddComponent<BoxCollider>();
				k._buttonLabel = Scenes.Label(k.gameObject, "Label", 0f, 0f, input == "" ? "<" : input);
				k._normal = Scenes.Sprite(k.gameObject, "Normal", "key_normal");
				k._pressed = Scenes.Sprite(k.gameObject, "Pressed", "key_pressed");
				labels(k);
			}
		}
	}
}
