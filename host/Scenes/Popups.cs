// WindowsManager's prefabs (WindowsManager.cs:10-58): the window wrapper and one popup or screen a field, each holding the popup's own fields as placeholder widgets and buttons.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Flow = Syvelix.BravaVo.SubscriptionAction.SubscriptionPopupFlowTemplate;
using Legal = LegalTextPopup.LegalTextType;

namespace Host
{
	public static class Popups
	{
		/// <summary>
		/// Fill and Make recurse only into types from the same assembly as WindowsManager, and Fill
		/// stops climbing base classes once it leaves that assembly.
		/// </summary>
		static readonly Assembly Game = typeof(WindowsManager).Assembly;
		// The layer of the popups, which WindowsManager's camera alone draws.
		public const int Layer = 8;

		/// <summary>
		/// The array order sets the rows, each 120 units below the last. The Fortumo screen appends
		/// two more items without changing this array.
		/// </summary>
		static readonly Type[] SettingsItems = { typeof(ListItemAutoRepeat), typeof(ListItemBabyMode), typeof(ListItemInternetStream), typeof(ListItemVideoQuality), typeof(ListItemNotification),
			typeof(ListItemFreeSpace), typeof(ListItemDataUsage), typeof(ListItemTermsAndConditions), typeof(ListItemQualification), typeof(ListItemSupport), typeof(ListItemPromocodeScreen),
			typeof(ListItemRestoreSms), typeof(ListItemSubscriptionPanel), typeof(ListItemIsSubscribedPanel) };

		public static void Build(WindowsManager w)
		{
			// The wrapper's collider covers the screen behind its popup (its scale is the camera's orthographic size).
			w._windowWrapperPrefab = Popup<WindowWrapper>("WindowWrapper", p =>
			{
				var box = p.gameObject.AddComponent<BoxCollider>();
				box.size = new Vector3(4f, 4f, 1f);
				// Setting _collider here means Fill finds it set and adds no second collider.
				p._collider = box;
			}).GetComponent<WindowWrapper>();
			w._subscriptionPopupWhitePrefab = Subscription<SubscriptionPopupWhite, SubscriptionButtonWhite>("SubscriptionPopupWhite");
			w._subscriptionPopupPurplePrefab = Subscription<SubscriptionPopupPurple, SubscriptionButtonPurple>("SubscriptionPopupPurple");
			w._subscriptionPopupOrangePrefab = Subscription<SubscriptionPopupOrange, SubscriptionButtonOrange>("SubscriptionPopupOrange");
			// The Google Play and Fortumo variants reuse the orange popup and button types and
			// differ only in prefab name.
			w._subscriptionPopupOrangeGooglePlayPrefab = Subscription<SubscriptionPopupOrange, SubscriptionButtonOrange>("SubscriptionPopupOrangeGooglePlay");
			w._subscriptionPopupOrangeFortumoPrefab = Subscription<SubscriptionPopupOrange, SubscriptionButtonOrange>("SubscriptionPopupOrangeFortumo");
			w._informationPopupPrefab = Popup<InformationPopup>("InformationPopup");
			w._informationTimerPopupPrefab = Popup<InformationTimerPopup>("InformationTimerPopup");
			w._alertPopupPrefab = Popup<AlertPopup>("AlertPopup", p => p._backgroundTransform = Scenes.Sprite(p.gameObject, "Background", "alert_background").transform);
			w._alertPopupOneButtonPrefab = Popup<AlertPopupOneButton>("AlertPopupOneButton");
			w._loadingPopupPrefab = Popup<LoadingPopup>("LoadingPopup", p => Scenes.Sprite(p.gameObject, "Spinner", "spinner"));
			w._settingsScreenPrefab = Settings("SettingsScreen", SettingsItems);
			w._fortumoFRSettingsScreenPrefab = Settings("FortumoFRSettingsScreen", SettingsItems.Append(typeof(ListItemInfoService)).Append(typeof(ListItemCancelInfo)).ToArray());
			w._feedbackScreenPrefab = Popup<FeedbackScreen>("FeedbackScreen", Feedback);
			w._promocodeScreenPrefab = Popup<PromocodeScreen>("PromocodeScreen");
			w._loadNewDataScreenPrefab = Popup<LoadNewDataScreen>("LoadNewDataScreen");
			w._legalTextPopupPrefab = LegalText("LegalTextPopup", Legal.Legal, "fr_info_service.txt");
			w._dataUseTextPopupPrefab = Popup<DataUseTextPopup>("DataUseTextPopup", p => p._dataUseTextMidaLia = Data.Text("data_use.txt"));
			w._carrierBillingStartPopupPrefab = Popup<CarrierBillingStartPopup>("CarrierBillingStartPopup");
			// The inner popup prefab is built only when this setup runs, and it becomes the link
			// tool's _prefabToLink.
			w._carrierBillingPhoneInputBluePopupPrefab = Popup<ProductPrefabLinkTool>("CarrierBillingPhoneInputBlueProduct", p => p._prefabToLink = Popup<CarrierBillingPhoneInputBluePopup>("CarrierBillingPhoneInputBluePopup"));
			w._carrierBillingPhoneInputOrangePopupPrefab = Popup<CarrierBillingPhoneInputOrangePopup>("CarrierBillingPhoneInputOrangePopup");
			w._carrierBillingPinInputBluePopupPrefab = Popup<CarrierBillingPinInputBluePopup>("CarrierBillingPinInputBluePopup");
			w._carrierBillingPinInputOrangePopupPrefab = Popup<CarrierBillingPinInputOrangePopup>("CarrierBillingPinInputOrangePopup");
			w._carrierBillingPinNotReceivedOrangePopup = Popup<CarrierBillingPinNotReceivedOrangePopup>("CarrierBillingPinNotReceivedOrangePopup");
			w._carrierBillingSuccessBluePopupPrefab = Popup<CarrierBillingSuccessPopup>("CarrierBillingSuccessBluePopup");
			w._carrierBillingSuccessOrangePopupPrefab = Popup<CarrierBillingSuccessPopup>("CarrierBillingSuccessOrangePopup", p => p._flowTemplate = Flow.Orange);
			w._blueAlertPopupOneButtonPrefab = Popup<SubscriptionAlertPopupOneButton>("BlueAlertPopupOneButton");
			w._orangeAlertPopupOneButtonPrefab = Popup<SubscriptionAlertPopupOneButton>("OrangeAlertPopupOneButton", p => p._flowTemplate = Flow.Orange);
			w._waitingBluePopupPrefab = Popup<WaitingPopup>("WaitingBluePopup");
			w._waitingOrangePopupPrefab = Popup<WaitingPopup>("WaitingOrangePopup");
			w._optInBluePopupPrefab = Popup<OptInPopup>("OptInBluePopup");
			w._optInOrangePopupPrefab = Popup<OptInPopup>("OptInOrangePopup", p => p._flowTemplate = Flow.Orange);
			w._messagePopupPrefab = Popup<MessagePopup>("MessagePopup");
			w._subscriptionConfirmationBluePopup = Popup<SubscriptionConfirmationPopup>("SubscriptionConfirmationBluePopup");
			w._subscriptionConfirmationOrangePopup = Popup<SubscriptionConfirmationPopup>("SubscriptionConfirmationOrangePopup", p => p._flowTemplate = Flow.Orange);
			w._parentalGateBluePopupPrefab = Popup<ParentalGateBluePopup>("ParentalGateBluePopup", p =>
			{
				p.gameObject.AddComponent<Animator>();
				// This builds eleven keys, one per character: Key1 to Key0 and KeyX. Each key's
				// _input holds its character.
				p.keys = "1234567890X".Select(k => { var key = (ParentalKey)Make(typeof(ParentalKey), p.gameObject, "Key" + k, 1); key._input = k.ToString(); return key; }).ToList();
			});
			w._fortumoFRSuccessBluePopupPrefab = Popup<CarrierBillingSuccessPopup>("FortumoFRSuccessBluePopup");
			w._fortumoFRInfoServicePrefab = LegalText("FortumoFRInfoServicePopup", Legal.LegalFortumoFr, "fr_info_service.txt");
			w._fortumoFRCancelInfoPrefab = LegalText("FortumoFRCancelInfoPopup", Legal.LegalFortumoFr, "fr_cancel_info.txt");
			w._bravaVoPopupPrefab = Popup<BravaVoPopup>("BravaVoPopup");
			w._bravaVoCoPopupPrefab = Popup<BravaVoCoPopup>("BravaVoCoPopup");
			// SubscriptionPopups.Build runs after every prefab above has been assigned to w.
			SubscriptionPopups.Build(w);
		}

		// A prefab on the popups' layer whose root holds a panel and the popup; SETUP places what the fields alone don't tell, then every field still empty is filled.
		static GameObject Popup<T>(string name, Action<T> setup = null) where T : Component => EngineLoop.Prefab(() =>
		{
			var g = new GameObject(name) { layer = Layer };
			g.AddComponent<UIPanel>();
			var p = g.AddComponent<T>();
			setup?.Invoke(p);
			Fill(p, g);
			return g;
		});

		static GameObject Subscription<TPopup, TButton>(string name) where TPopup : SubscriptionPopup where TButton : SubscriptionButton => Popup<TPopup>(name, p =>
		{
			// Make adds TButton, which the constraint makes a SubscriptionButton, so the cast
			// holds. Passing depth 1 makes Make fill the button's own fields.
			SubscriptionButton Button(GameObject group, string n) => (SubscriptionButton)Make(typeof(TButton), group, n, 1);
			var g = p.gameObject;
			// Each group is assigned in the same expression that creates it, so Fill will not make
			// a second group object for it.
			p._singleButton = Button(p._singleButtonGroup = Scenes.Child(g, "SingleButtonGroup"), "SingleButton");
			p._dualButton01 = Button(p._dualButtonGroup = Scenes.Child(g, "DualButtonGroup"), "DualButton01");
			p._dualButton02 = Button(p._dualButtonGroup, "DualButton02");
			p._tripleButton01 = Button(p._tripleButtonGroup = Scenes.Child(g, "TripleButtonGroup"), "TripleButton01");
			p._tripleButton02 = Button(p._tripleButtonGroup, "TripleButton02");
			p._tripleButton03 = Button(p._tripleButtonGroup, "TripleButton03");
		});

		// The settings list: one item a row in the screen's scroll view; the items that close the screen hold its back button.
		static GameObject Settings(string name, Type[] items) => Popup<SettingsScreen>(name, s =>
		{
			// Filling early creates _contentController with its scroll view and
			// _backButtonController with its button. The rows below need both. Popup's later Fill
			// then skips all of these fields because they are already set.
			Fill(s, s.gameObject);
			var list = s._contentController._listDraggablePanel;
			list.movement = UIScrollView.Movement.Vertical;
			for (int i = 0; i < items.Length; i++)
			{
				// Each row is named after its type without "ListItem", such as AutoRepeat. The
				// 14th row (i=13) sits at y -1560.
				var item = Scenes.Child(list.gameObject, items[i].Name.Replace("ListItem", ""), 0f, -120f * i).AddComponent(items[i]);
				// GetField without binding flags finds only a public field, and an item without
				// one is left untouched.
				items[i].GetField("_settingsBackButton")?.SetValue(item, s._backButtonController._button);
				if (item is ListItemIsSubscribedPanel p)
				{
					// The containers are made and assigned before Fill, so the button and labels
					// sit inside them rather than directly under the item.
					p._buttonText = Scenes.Label(p._buttonContainer = Scenes.Child(p.gameObject, "ButtonContainer"), "ButtonText");
					p._button = Scenes.Add<SettingsScreenListButton>(p._buttonContainer, "Button");
					p._statusLabel = Scenes.Label(p._statusContainer = Scenes.Child(p.gameObject, "StatusContainer"), "StatusLabel");
					p._statusContent = Scenes.Label(p._statusContainer, "StatusContent");
				}
				Fill(item, item.gameObject);
			}
		});

		// Two five-star ratings, the email and comment inputs (their labels are the item's email and message) and Send, in the screen's list.
		static void Feedback(FeedbackScreen s)
		{
			// Feedback runs as the popup's setup, so Popup's Fill afterwards fills only the screen
			// fields still empty. Make adds the list's UIPanel.
			var list = s._contentList = (UIScrollView)Make(typeof(UIScrollView), s.gameObject, "ContentList", 1);
			list.movement = UIScrollView.Movement.Vertical;
			s._contentController = Scenes.Add<FeedbackScreenContentController>(s.gameObject, "ContentController");
			s._contentController._listDraggablePanel = list;
			s._likeAppItem = Rating(list.gameObject, "LikeApp", "FeedbackLikeApp", 0f);
			s._recommendUsItem = Rating(list.gameObject, "RecommendUs", "FeedbackRecommendUs", -150f);
			var e = s._emailItem = Scenes.Add<ListItemEmail>(list.gameObject, "Email", 0f, -300f);
			e._emailInput = Scenes.Add<UIInput>(e.gameObject, "EmailInput");
			e._emailInput.label = e._email = Scenes.Label(e._emailInput.gameObject, "Label");
			// The comment input hangs under the Email item, and its label becomes the item's _msg.
			var comment = Scenes.Add<UIInput>(e.gameObject, "CommentInput", 0f, -80f);
			comment.label = e._msg = Scenes.Label(comment.gameObject, "Label");
			Fill(e, e.gameObject);
			s._sendItem = (ListItemSendFeedback)Make(typeof(ListItemSendFeedback), list.gameObject, "Send", 1);
			// Make takes no position, so Send is moved after it is made. The rows fall at 0, -150,
			// -300 and -450.
			s._sendItem.transform.localPosition = new Vector3(0f, -450f, 0f);
		}

		static ListItemAvaliation Rating(GameObject list, string name, string titleKey, float y)
		{
			var a = Scenes.Add<ListItemAvaliation>(list, name, 0f, y);
			a._titleKey = titleKey;
			a._buttons = Enumerable.Range(1, 5).Select(i =>
			{
				var b = (FeedbackScreenToggleButton)Make(typeof(FeedbackScreenToggleButton), a.gameObject, "Star" + i, 1);
				// The stars sit at x 100 to 500, and each one's _identifier is its count from 1 to
				// 5.
				b.transform.localPosition = new Vector3(100f * i, 0f, 0f);
				b._identifier = i;
				return b;
			}).ToArray();
			Fill(a, a.gameObject);
			return a;
		}

		// The text of TYPE paged by a scroll view whose pages are copies of a label prefab.
		static GameObject LegalText(string name, Legal type, string frText) => Popup<LegalTextPopup>(name, p =>
		{
			// All three texts are loaded, and _type is set per prefab. The plain legal popup also
			// gets fr_info_service.txt as its Fortumo text.
			p._type = type;
			p._legalTextMidaLia = Data.Text("legal.txt");
			p._privactTextMidaLia = Data.Text("privacy.txt");
			p._legalTextFortumoFr = Data.Text(frText);
			var s = p._scrollableText = Scenes.Add<ScrollableText>(p.gameObject, "ScrollableText");
			s.gameObject.AddComponent<UIPanel>();
			s.gameObject.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
			s._legalTextPagePrefab = Scenes.Prefab<UILabel>("Page");
			Fill(s, s.gameObject);
		});

		// Every public or serialized field still empty: a child named after it with the widget, button or object it asks for (a project component's own fields
		// filled in turn), the owner's own panel (_panel) and collider, a linear curve, a fade or glow time; a serializable group of fields is filled on the owner.
		static void Fill(object owner, GameObject at, int depth = 0)
		{
			// DeclaredOnly with the BaseType walk reads each class level's fields once.
			for (var t = owner.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Because && binds tighter, this skips non-public fields without
					// [SerializeField], readonly fields and [NonSerialized] fields. That leaves
					// public or [SerializeField] fields, the rule Unity uses for serialized
					// fields.
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					var type = f.FieldType;
					var value = f.GetValue(owner);
					// A float whose name ends in "Time", such as _showingTime, gets 0.3 if it is
					// 0. A boxed float is never null, so the next line then moves on.
					if (type == typeof(float) && (float)value == 0f && f.Name.EndsWith("Time")) f.SetValue(owner, 0.3f);
					// Value types and references already set stop here; only null references go on
					// to be filled.
					if (value != null) continue;
					if (type == typeof(AnimationCurve)) f.SetValue(owner, AnimationCurve.Linear(0f, 0f, 1f, 1f));
					else if (type == typeof(GameObject)) f.SetValue(owner, Scenes.Child(at, Name(f)));
					else if (type == typeof(Transform)) f.SetValue(owner, Scenes.Child(at, Name(f)).transform);
					else if (type == typeof(UIPanel) && f.Name == "_panel" || typeof(Collider).IsAssignableFrom(type)) f.SetValue(owner, at.GetComponent(type) ?? at.AddComponent(type));
					else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) f.SetValue(owner, Make(type, at, Name(f), depth + 1));
					else if (type.Assembly == Game && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && depth < 4)
					{
						// The group needs a parameterless constructor. Its widgets hang under the
						// owner's object, and nesting stops at depth 4.
						var group = Activator.CreateInstance(type);
						Fill(group, at, depth + 1);
						f.SetValue(owner, group);
					}
				}
		}

		// A child with the component (a scroll view with its panel, an input with its label, a sprite named after it).
		static Component Make(Type type, GameObject at, string name, int depth)
		{
			var g = Scenes.Child(at, name);
			// The depth grows only through Fill's Make calls. Fill(0) calls Make(1), which calls
			// Fill(1), which calls Make(2), and so on. Components made at depth 5 are added with
			// their fields left empty.
			var c = g.AddComponent(type);
			if (c is UIScrollView) g.AddComponent<UIPanel>();
			if (c is UIInput input) input.label = Scenes.Label(g, "Label");
			// The first letter is lowercased, so a sprite named "Background" gets the sprite
			// "background".
			if (c is UISprite sprite) sprite.spriteName = char.ToLowerInvariant(name[0]) + name.Substring(1);
			if (type.Assembly == Game && depth < 5) Fill(c, g, depth);
			return c;
		}

		/// <summary>
		/// Leading underscores are dropped and the first letter capitalised, so "_backButton"
		/// becomes "BackButton".
		/// </summary>
		static string Name(FieldInfo f) => char.ToUpperInvariant(f.Name.TrimStart('_')[0]) + f.Name.TrimStart('_').Substring(1);
	}
}
