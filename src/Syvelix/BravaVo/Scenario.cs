/*
 * Builds the app's scenario, a set of trigger-to-action events plus purchase and content settings,
 * from JSON, preferring the current JSON, then the embedded one, then a hardcoded default.
 * ScenarioJson turns the MiniJSON dictionary into nested parameter and event-array objects.
 * BuildEventList then turns each trigger's array into ScenarioEvent objects through
 * ScenarioAction.BuildAction. Scenario copies these values and validates them, then answers
 * queries for events by trigger and for whether a video is free. A ScenarioEvent's Fire logs an
 * analytics event, then runs its action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace Syvelix.BravaVo
{
    /// <summary>
    /// Holds one resolved scenario. The constructor picks the source and the state is never
    /// reloaded afterwards, so every getter reflects whichever JSON, or the default, won at
    /// construction.
    /// </summary>
    public class Scenario
    {
        private int _id;
        private string _name;
        private string _version;
        private string _language;
        private int _playgroundWagonIndex;
        private List<string> _freeVideos;
        private bool _showSubscriptionItemOnSettings;
        private int _phoneDigits;
        private string _sku1;
        private string _sku2;
        private string _verifierLA;
        private string _verifierKeyword;
        private string _verifierAlertMsg;

        /// <summary>
        /// Filled by BuildFromJson or SetDefaultScenario. Entries built from JSON always have a
        /// non-null action, because BuildEventList drops null ones.
        /// </summary>
        public List<ScenarioEvent> _eventList;
        private bool _isValid;
        private bool _embedded;
        private bool _trialMode;

        /// <summary>
        /// A valid currentJson wins and IsEmbedded stays false. Otherwise the embedded JSON is
        /// tried. If that also fails, the default is used. A failed attempt can leave fields it had
        /// already assigned, such as the id or name, in place until a later attempt overwrites
        /// them.
        /// </summary>
        public Scenario(string embeddedJson, string currentJson)
        {
            BuildFromJson(currentJson);
            if (!_isValid)
            {
                BuildFromJson(embeddedJson);
                if (_isValid)
                {
                    _embedded = true;
                    Debug.LogWarning("Using embedded scenario! (" + _id + ")");
                }
                else
                {
                    SetDefaultScenario();
                    Debug.LogWarning("Using default scenario!");
                }
            }
        }

        public int Id { get { return _id; } }
        public string Name { get { return _name; } }
        public string Version { get { return _version; } }
        public int PhoneDigits { get { return _phoneDigits; } }
        public string Sku1 { get { return _sku1; } }
        public string Sku2 { get { return _sku2; } }
        public string VerifierLA { get { return _verifierLA; } }
        public string VerifierKeyword { get { return _verifierKeyword; } }
        public string VerifierAlertMsg { get { return _verifierAlertMsg; } }
        public bool IsValid { get { return _isValid; } }
        public bool IsEmbedded { get { return _embedded; } }
        public bool TrialMode { get { return _trialMode; } }

        /// <summary>
        /// Returns a new list, so callers may modify it freely. It is empty when no event has the
        /// trigger, and it keeps the order of _eventList.
        /// </summary>
        public List<ScenarioEvent> GetEvents(ScenarioEvent.EventTrigger trigger)
        {
            var list = new List<ScenarioEvent>();
            foreach (var ev in _eventList)
            {
                if (ev.Trigger == trigger)
                {
                    list.Add(ev);
                }
            }
            return list;
        }

        /// <summary>
        /// Supplies one event each for ClickSettingsSubscription and ClickLockedVideo, the two
        /// triggers Validate requires. Validate is never run here, so IsValid stays false for the
        /// default scenario. Trial mode, phone digits, SKUs and verifier strings are not touched,
        /// and keep any value an earlier failed BuildFromJson attempt gave them.
        /// </summary>
        private void SetDefaultScenario()
        {
            _id = 0;
            _name = "default";
            _version = "0.0.1";
            _eventList = new List<ScenarioEvent>();
            var context = new Dictionary<string, string>();
            context["product_sku"] = "com.syvelix.bravavo.1";
            _eventList.Add(new ScenarioEvent(new SubscriptionAction(context, string.Empty, false), ScenarioEvent.EventTrigger.ClickSettingsSubscription));
            _eventList.Add(new ScenarioEvent(new SubscriptionAction(context, string.Empty, false), ScenarioEvent.EventTrigger.ClickLockedVideo));

            // An empty list, with trial mode not set here, means IsVideoFree returns false for
            // every id.
            _freeVideos = new List<string>();
        }

        /// <summary>
        /// Any exception during parsing or building, for example a "context" that is not a JSON
        /// object, is caught here and only marks the scenario invalid, so the constructor falls
        /// through to the next source.
        /// </summary>
        private void BuildFromJson(string json)
        {
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    var scenarioJson = ScenarioJson.FromJson(json);
                    Debug.Log("phone_digits: " + json);

                    _id = scenarioJson.id;
                    _name = scenarioJson.name;
                    _eventList = scenarioJson.BuildEventList();
                    _freeVideos = scenarioJson.BuildFreeVideosList();
                    // Validate reads only the id, name, events and free-video list, so it must run
                    // after these four are assigned. The fields set after it do not affect
                    // validity.
                    _isValid = Validate();
                    _trialMode = scenarioJson.IsTrialModeOn();
                    _phoneDigits = scenarioJson.GetPhoneDigits();
                    _sku1 = scenarioJson.GetSku1();
                    _sku2 = scenarioJson.GetSku2();
                    _verifierLA = scenarioJson.GetVerifierLA();
                    _verifierKeyword = scenarioJson.GetVerifierKeyword();
                    _verifierAlertMsg = scenarioJson.GetVerifierAlertMsg();
                }
                catch (Exception e)
                {
                    _isValid = false;
                    Debug.LogWarning("Wrong json scenario: " + e.Message);
                }
            }
            else
            {
                _isValid = false;
            }
        }

        /// <summary>
        /// Trial mode makes every video free. Otherwise the id must equal a list entry exactly:
        /// string.Equals on two strings is ordinal and case-sensitive, so "Abc" does not match
        /// "abc".
        /// </summary>
        public bool IsVideoFree(string videoId)
        {
            if (_trialMode) return true;

            foreach (string id in _freeVideos)
            {
                if (string.Equals(id, videoId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every check runs instead of returning early, so each problem logs its own warning. A
        /// scenario is valid only with a positive id, a non-empty name, a non-null free-video list,
        /// and a non-null event list in which every action is valid and at least one
        /// ClickLockedVideo and one ClickSettingsSubscription event exist.
        /// </summary>
        private bool Validate()
        {
            bool valid = true;
            if (_id <= 0)
            {
                valid = false;
                Debug.LogWarning("Scenario Error: Invalid Id");
            }
            if (string.IsNullOrEmpty(_name))
            {
                valid = false;
                Debug.LogWarning("Scenario Error: Invalid Name");
            }
            if (_eventList != null)
            {
				bool onClickLocked = false;
				bool onClickSettings = false;

                foreach (var ev in _eventList)
                {
                    // The non-short-circuit &= calls IsValid on every action even after one has
                    // failed.
                    valid &= ev.Action.IsValid();
					onClickLocked |= ev.Trigger == ScenarioEvent.EventTrigger.ClickLockedVideo;
					onClickSettings |= ev.Trigger == ScenarioEvent.EventTrigger.ClickSettingsSubscription;
                }

                if (!valid)
                {
                    Debug.LogWarning("Scenario Error: Wrong events");
                }
                if (!onClickLocked)
                {
                    Debug.LogWarning("Scenario Error: no clickOnLocked action");
                }
                if (!onClickSettings)
                {
                    Debug.LogWarning("Scenario Error: no clickOnSettingsSubscription action");
                }
                // For example, events [Open, ClickLockedVideo] leave onClickSettings false, so the
                // scenario fails even if every action is valid.
                valid &= (onClickLocked && onClickSettings);
            }
            else
            {
                valid = false;
                Debug.LogWarning("Scenario Error: no events");
            }
            if (_freeVideos == null)
            {
                valid = false;
                Debug.LogWarning("Scenario Error: invalid free videos");
            }

            return valid;
        }
    }

    /// <summary>
    /// Pairs one trigger with one action. Several events may share a trigger, and GetEvents returns
    /// all of them.
    /// </summary>
    public class ScenarioEvent
    {
        /// <summary>
        /// Snake-case names in enum declaration order, so the enum's integer value indexes its
        /// name. For example, ClickLockedVideo is 4, and index 4 is "click_locked_video".
        /// </summary>
        public string[] _triggers = {
			"first_open",
			"open",
			"open_expired",
			"open_offline",
			"click_locked_video",
			"click_subscription_settings",
			"click_locked_puzzle"
        };

        private EventTrigger _trigger;
        private ScenarioAction _action;

        /// <summary>
        /// The inline names match _triggers. The JSON key BuildEventList reads for FirstOpen is
        /// "open_first", and no JSON array feeds OpenOffline.
        /// </summary>
        public enum EventTrigger
        {
            FirstOpen,  // first_open
            Open,  // open
            OpenExpired,  // open_expired
            OpenOffline, // open_offline
            ClickLockedVideo, // click_locked_video
            ClickSettingsSubscription, // click_subscription_settings
            ClickLockedPuzzle // click_locked_puzzle
        }

        public string[] Triggers { get { return _triggers; } }

        public ScenarioEvent(ScenarioAction action, EventTrigger trigger)
        {
            _trigger = trigger;
            _action = action;
        }

        public EventTrigger Trigger { get { return _trigger; } }
        public ScenarioAction Action { get { return _action; } }

        /// <summary>
        /// Does nothing when there is no action, so no analytics event is logged either.
        /// </summary>
        public void Fire()
        {
            if (_action != null)
            {
                // The event name is the enum's C# identifier, such as "ClickLockedVideo", not the
                // snake-case string from _triggers. Logging happens before Execute, so it is
                // recorded even if the action throws.
                AnalyticsManager.Instance.LogEvent(_trigger.ToString(), AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
                _action.Execute();
            }
        }
    }


    /// <summary>
    /// Parsed form of the scenario JSON. Every FromDictionary here accepts a null dictionary and
    /// then returns an object holding only constructor defaults, so the nested objects are never
    /// null after parsing.
    /// </summary>
    public class ScenarioJson
    {
        public class ApplicationParameters
        {
            public string allowed_videos_ids; // comma-separated video IDs
            public bool show_subscribe_on_settings;
            public int playground_wagon_index;
            public bool trial_mode;
            public int phone_digits;
            public string sku1;
            public string sku2;
            public string verifierLA;
            public string verifierKeyword;
            public string verifierAlertMsg;

            /// <summary>
            /// These defaults survive only when FromDictionary gets a null dictionary. With a
            /// non-null one, every field is overwritten by the DictionaryUtils results, except for
            /// the phone_digits fallback below.
            /// </summary>
            public ApplicationParameters()
            {
                allowed_videos_ids = null;
                show_subscribe_on_settings = true;
                playground_wagon_index = 0;
                trial_mode = false;
                phone_digits = 10;
            }

            public static ApplicationParameters FromDictionary(Dictionary<string, object> dictionariedData)
            {
                ApplicationParameters applicationParameters = new ApplicationParameters();
                if (dictionariedData != null)
                {
                    applicationParameters.allowed_videos_ids = DictionaryUtils.GetString(dictionariedData, "allowed_videos_ids");
                    applicationParameters.show_subscribe_on_settings = DictionaryUtils.GetBool(dictionariedData, "show_subscribe_on_settings");
                    // The explicit long-to-int cast truncates in the default unchecked context.
                    // For example, 4294967306 (2^32 + 10) becomes 10.
                    applicationParameters.playground_wagon_index = (int)DictionaryUtils.GetLong(dictionariedData, "playground_wagon_index");
                    applicationParameters.trial_mode = DictionaryUtils.GetBool(dictionariedData, "trial_mode");
                    applicationParameters.phone_digits = (int)DictionaryUtils.GetLong(dictionariedData, "phone_digits");
                    // Zero, negative or missing-and-zero values fall back to 10, so GetPhoneDigits
                    // always returns a positive number.
                    if (applicationParameters.phone_digits <= 0)
                    {
                        applicationParameters.phone_digits = 10;
                    }
                    applicationParameters.sku1 = DictionaryUtils.GetString(dictionariedData, "sku1");
                    applicationParameters.sku2 = DictionaryUtils.GetString(dictionariedData, "sku2");
                    applicationParameters.verifierLA = DictionaryUtils.GetString(dictionariedData, "verifierLA");
                    applicationParameters.verifierKeyword = DictionaryUtils.GetString(dictionariedData, "verifierKeyword");
                    applicationParameters.verifierAlertMsg = DictionaryUtils.GetString(dictionariedData, "verifierAlertMsg");
                }
                return applicationParameters;
            }
        }

        public class ScenarioEvents
        {
            public class Event
            {
                public string action;
                public Dictionary<string, string> context;
                public Event()
                {
                    action = null;
                    context = null;
                }
                /// <summary>
                /// An array element that is not an object reaches here as null and yields an Event
                /// whose action is null. That event is later dropped by BuildEventList.
                /// </summary>
                public static Event FromDictionary(Dictionary<string, object> dictionariedData)
                {
                    Event evt = new Event();
                    if (dictionariedData != null)
                    {
                        evt.action = DictionaryUtils.GetString(dictionariedData, "action");
                        if (dictionariedData.ContainsKey("context"))
                        {
                            // If "context" exists but is not an object, dicData is null and .Keys
                            // throws. BuildFromJson catches the exception and marks the scenario
                            // invalid.
                            var dicData = dictionariedData["context"] as Dictionary<string, object>;
                            evt.context = new Dictionary<string, string>();
                            foreach (string key in dicData.Keys)
                            {
                                // The "as string" cast turns non-string JSON values, such as
                                // numbers or booleans, into null entries instead of failing.
                                evt.context[key] = dicData[key] as string;
                            }
                        }
                    }
                    return evt;
                }
            }
            public ScenarioEvents.Event[] open;
            public ScenarioEvents.Event[] open_expired;
            public ScenarioEvents.Event[] open_first;
            public ScenarioEvents.Event[] click_subscription_settings;
            public ScenarioEvents.Event[] click_locked_video;
            public ScenarioEvents.Event[] click_locked_puzzle;

            public ScenarioEvents()
            {
                open = null;
                open_expired = null;
                open_first = null;
                click_subscription_settings = null;
                click_locked_video = null;
                click_locked_puzzle = null;
            }

            /// <summary>
            /// Each known key is handled the same way. A missing key, or a value that is not a JSON
            /// array, leaves that field null, and BuildEventList skips null arrays. Array order is
            /// kept.
            /// </summary>
            public static ScenarioEvents FromDictionary(Dictionary<string, object> dictionariedData)
            {
                ScenarioEvents scenarioEvents = new ScenarioEvents();
                if (dictionariedData != null)
                {
                    List<System.Object> arrayObj = null;
                    if (dictionariedData.ContainsKey("open"))
                    {
                        arrayObj = dictionariedData["open"] as List<System.Object>;
                        if (arrayObj != null)
                        {
                            ScenarioEvents.Event[] eventsArray = new ScenarioEvents.Event[arrayObj.Count];
                            for (int i = 0; i < eventsArray.Length; i++)
                            {
                                eventsArray[i] = ScenarioEvents.Event.FromDictionary(arrayObj[i] as Dictionary<string, object>);
                            }
                            scenarioEvents.open = eventsArray;
                        }
                    }
                    if (dictionariedData.ContainsKey("open_expired"))
                    {
                        arrayObj = dictionariedData["open_expired"] as List<System.Object>;
                        if (arrayObj != null)
                        {
                            ScenarioEvents.Event[] eventsArray = new ScenarioEvents.Event[arrayObj.Count];
                            for (int i = 0; i < eventsArray.Length; i++)
                            {
                                eventsArray[i] = ScenarioEvents.Event.FromDictionary(arrayObj[i] as Dictionary<string, object>);
                            }
                            scenarioEvents.open_expired = eventsArray;
                        }
                    }
                    if (dictionariedData.ContainsKey("open_first"))
                    {
                        arrayObj = dictionariedData["open_first"] as List<System.Object>;
                        if (arrayObj != null)
                        {
                            ScenarioEvents.Event[] eventsArray = new ScenarioEvents.Event[arrayObj.Count];
                            for (int i = 0; i < eventsArray.Length; i++)
                            {
                                eventsArray[i] = ScenarioEvents.Event.FromDictionary(arrayObj[i] as Dictionary<string, object>);
                            }
                            scenarioEvents.open_first = eventsArray;
                        }
                    }
                    if (dictionariedData.ContainsKey("click_subscription_settings"))
                    {
                        arrayObj = dictionariedData["click_subscription_settings"] as List<System.Object>;
                        if (arrayObj != null)
                        {
                            ScenarioEvents.Event[] eventsArray = new ScenarioEvents.Event[arrayObj.Count];
                            for (int i = 0; i < eventsArray.Length; i++)
                            {
                                eventsArray[i] = ScenarioEvents.Event.FromDictionary(arrayObj[i] as Dictionary<string, object>);
                            }
                            scenarioEvents.click_subscription_settings = eventsArray;
                        }
                    }
                    if (dictionariedData.ContainsKey("click_locked_video"))
                    {
                        arrayObj = dictionariedData["click_locked_video"] as List<System.Object>;
                        if (arrayObj != null)
                        {
                            ScenarioEvents.Event[] eventsArray = new ScenarioEvents.Event[arrayObj.Count];
                            for (int i = 0; i < eventsArray.Length; i++)
                            {
                                eventsArray[i] = ScenarioEvents.Event.FromDictionary(arrayObj[i] as Dictionary<string, object>);
                            }
                            scenarioEvents.click_locked_video = eventsArray;
                        }
                    }
                    if (dictionariedData.ContainsKey("click_locked_puzzle"))
                    {
                        arrayObj = dictionariedData["click_locked_puzzle"] as List<System.Object>;
                        if (arrayObj != null)
                        {
                            ScenarioEvents.Event[] eventsArray = new ScenarioEvents.Event[arrayObj.Count];
                            for (int i = 0; i < eventsArray.Length; i++)
                            {
                                eventsArray[i] = ScenarioEvents.Event.FromDictionary(arrayObj[i] as Dictionary<string, object>);
                            }
                            scenarioEvents.click_locked_puzzle = eventsArray;
                        }
                    }
                }
                return scenarioEvents;
            }
        }

        /// <summary>
        /// Always non-null after construction or FromDictionary, which is why the Get* accessors
        /// below read applicationParameters without a null check.
        /// </summary>
        public ApplicationParameters applicationParameters;
        public string countryId;
        public int id;
        public string name;
        public ScenarioEvents scenarioEvents;

        public ScenarioJson()
        {
            applicationParameters = new ApplicationParameters();
            countryId = string.Empty;
            id = 0;
            name = string.Empty;
            scenarioEvents = new ScenarioEvents();
        }

        /// <summary>
        /// If the JSON's top-level value is not an object, the cast gives null. FromDictionary then
        /// returns defaults with id 0, which Validate rejects.
        /// </summary>
        public static ScenarioJson FromJson(string json)
        {
            Debug.Log("json: " + json);
            var dictionariedData = Json.Deserialize(json) as Dictionary<string, object>;
            return FromDictionary(dictionariedData);
        }

        public static ScenarioJson FromDictionary(Dictionary<string, object> dictionariedData)
        {
            ScenarioJson scenario = new ScenarioJson();
            if (dictionariedData != null)
            {
                scenario.id = (int)DictionaryUtils.GetLong(dictionariedData, "id");
                scenario.name = DictionaryUtils.GetString(dictionariedData, "name");
                scenario.countryId = DictionaryUtils.GetString(dictionariedData, "countryId");
                // A present key whose value is not an object passes null on, which yields the
                // default parameters.
                if (dictionariedData.ContainsKey("applicationParameters"))
                {
                    var aplicationParamsDic = dictionariedData["applicationParameters"] as Dictionary<string, object>;
                    scenario.applicationParameters = ApplicationParameters.FromDictionary(aplicationParamsDic);
                }
                if (dictionariedData.ContainsKey("scenarioEvents"))
                {
                    var scVentsDic = dictionariedData["scenarioEvents"] as Dictionary<string, object>;
                    scenario.scenarioEvents = ScenarioEvents.FromDictionary(scVentsDic);
                }
            }
            return scenario;
        }

        /// <summary>
        /// Splits on commas, keeping empty entries and trimming each one. For example, " a, b,"
        /// gives ["a", "b", ""], and an empty string gives [""]. A null id string gives an empty
        /// list.
        /// </summary>
        public List<string> BuildFreeVideosList()
        {
            var freeVideosList = new List<string>();
            if (applicationParameters != null
                && applicationParameters.allowed_videos_ids != null)
            {
                string freeVideos = applicationParameters.allowed_videos_ids;

                // split strings

                var arr = freeVideos.Split(new string[] { "," }, StringSplitOptions.None);
                foreach (string s in arr)
                {
                    freeVideosList.Add(s.Trim());
                }
            }

            return freeVideosList;
        }

        public List<ScenarioEvent> BuildEventList()
        {
            var events = new List<ScenarioEvent>();

            if (scenarioEvents != null)
            {
                // Maps each trigger to its parsed array, so a single loop converts all six arrays.
                // Within one trigger, events keep their JSON array order.
                var triggersDic = new Dictionary<ScenarioEvent.EventTrigger, ScenarioEvents.Event[]>();
                triggersDic.Add(ScenarioEvent.EventTrigger.Open, scenarioEvents.open);
                triggersDic.Add(ScenarioEvent.EventTrigger.OpenExpired, scenarioEvents.open_expired);
                triggersDic.Add(ScenarioEvent.EventTrigger.FirstOpen, scenarioEvents.open_first);
                triggersDic.Add(ScenarioEvent.EventTrigger.ClickLockedVideo, scenarioEvents.click_locked_video);
                triggersDic.Add(ScenarioEvent.EventTrigger.ClickLockedPuzzle, scenarioEvents.click_locked_puzzle);
                triggersDic.Add(ScenarioEvent.EventTrigger.ClickSettingsSubscription, scenarioEvents.click_subscription_settings);

                foreach (var item in triggersDic)
                {
                    var arrayEvent = item.Value;
                    if (arrayEvent != null)
                    {
                        foreach (var evJson in arrayEvent)
                        {
                            // An action name that BuildAction cannot turn into an action yields
                            // null, and that event is silently skipped. Validate never sees it, so
                            // the scenario can stay valid as long as each required trigger still
                            // has one surviving event.
                            var action = ScenarioAction.BuildAction(evJson.action, evJson.context);
                            if (action != null)
                            {
                                events.Add(new ScenarioEvent(action, item.Key));
                            }
                        }
                    }
                }
            }
            return events;
        }

        /// <summary>
        /// The null check never fires after FromDictionary. It only matters if the public field is
        /// set to null from outside.
        /// </summary>
        public bool IsTrialModeOn()
        {
            if (applicationParameters != null)
            {
                return applicationParameters.trial_mode;
            }
            return false;
        }

        /// <summary>
        /// These accessors throw if applicationParameters was set to null from outside. The SKU and
        /// verifier strings are whatever DictionaryUtils.GetString returned, and stay unset when
        /// the parameters block was missing.
        /// </summary>
        public int GetPhoneDigits()
        {
            return applicationParameters.phone_digits;
        }
        public string GetSku1()
        {
            return applicationParameters.sku1;
        }
        public string GetSku2()
        {
            return applicationParameters.sku2;
        }
        public string GetVerifierLA()
        {
            return applicationParameters.verifierLA;
        }
        public string GetVerifierKeyword()
        {
            return applicationParameters.verifierKeyword;
        }
        public string GetVerifierAlertMsg()
        {
            return applicationParameters.verifierAlertMsg;
        }
    }
}
