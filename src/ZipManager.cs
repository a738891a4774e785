/*
 * Persistent singleton that locates the learn-to-draw zip for this product. SetupZip downloads the
 * shared properties JSON, retrying until it carries a version, then builds the pack URL from that
 * version and the current language and gives it to a new ResourceZipManager instantiated from the
 * prefab. Instance falls back to a scene search when Awake has not yet run. LearnToDrawResource is
 * null until SetupZip completes.
 */
using System.Collections;

using UnityEngine;

public class ZipManager : MonoBehaviour
{
    #region Private consts
    public const string Product = "midaliamx";
    private const string LearnToDrawResourceZipName = "_learn_to_draw_";

    private const string ZipExtension = ".zip";
    private const string ZipPropertiesFileName = "ZipsProperties.json";
    private const string ZipPropertiesFolder = "ZipsProperties";
    private const string Host = "https://bucket.example/";
    private const string ProductFolder = "midalia_unity/zips/";
    private const string PlatformFolder = "android" + "/";
    #endregion

    public bool _disableZips = false;

    private string _mainUrl;


    #region Private properties
    public ResourceZipManager _prefabResourceBundle;
    private ResourceZipManager _learnToDrawResource;
    #endregion

    #region Singleton cache
    private static ZipManager _instance = null;
    #endregion

    #region Actions
    public System.Action NotifyInternetError;
    #endregion

    public ResourceZipManager LearnToDrawResource
    {
        get
        {
            return this._learnToDrawResource;
        }
    }
    
    private DataUseHelper _dataUseManager = new DataUseHelper();

    #region Singleton
    public static ZipManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (ZipManager)FindObjectOfType(typeof(ZipManager));
                if (_instance == null)
                {
                    Debug.LogWarning("ZipManager: Something is realy wrong here!");
                }
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(this);

        // The base URL ends with the platform folder; version folders and file names are appended
        // to it.
        this._mainUrl = Host + ProductFolder + PlatformFolder;        
    }
    #endregion

    #region Load zip manager

    public IEnumerator SetupZip()
    {
        ZipProperties properties = new ZipProperties();

        yield return this.StartCoroutine(this.TryToDownloadZipProperties(properties));

        // With zips disabled the properties are never fetched, so version is the empty string and
        // the URL gets an empty version folder.
        SetupLearnToDrawResourceBundles(_mainUrl, properties.learntodrawresources.version);
    }

    private IEnumerator TryToDownloadZipProperties(ZipProperties properties)
    {
        if (this._disableZips == false)
        {
            // E.g. base + config version + "/" + Product + "ZipsProperties.json"; the local copy
            // is kept under persistentDataPath/ZipsProperties.
            string zipPropertiesUrl = this._mainUrl + ZipManagerConfig.Version + "/" + Product + ZipPropertiesFileName;
            string localZipPropertiesFolder = Application.persistentDataPath + "/" + ZipPropertiesFolder; 	
            string localZipPropertiesFilePath = localZipPropertiesFolder + "/" + Product + ZipPropertiesFileName;


            if (!System.IO.Directory.Exists(localZipPropertiesFolder))
            {
                System.IO.Directory.CreateDirectory(localZipPropertiesFolder);
            }

            int attempts = 1;

            // No attempt limit: the loop runs until a non-empty version arrives, raising
            // NotifyInternetError after each failed try.
            while (properties.IsValid() == false)
            {
                // Download StableServer Zip version
                yield return this.StartCoroutine(DownloadManager.Instance.DownloadZipsProperties(localZipPropertiesFilePath, zipPropertiesUrl, properties));

                if (properties.IsValid() == false)
                {
                    this.InternetError();
                }

                // The wait also follows a successful try; delays are 2, 4, 6 and 8 seconds, then
                // 10, so even a first success adds 2 seconds.
                yield return new WaitForSeconds(2 * (attempts > 5 ? 5 : attempts));
                ++attempts;
            }
        }
    }

    private void SetupLearnToDrawResourceBundles(string mainUrl, string version)
    {
        string language = LocationProvider.Instance.CurrentContentLocation.LocationLanguage;

        // Any language other than Portuguese falls back to English.
        if (!language.Equals(Language.Portuguese.ToString()))
        {
            language = Language.English.ToString();
        }

        // E.g. Product + "_learn_to_draw_" + "English" + the resolution suffix + ".zip".
        string learnToDrawResourceZipName = Product + LearnToDrawResourceZipName + language + Syvelix.BravaVo.PortabilityConstraints.GetLearnToDrawVideoResolutionSuffix() + ZipExtension;

        string learnToDrawResourceUrl = mainUrl + version + "/" + learnToDrawResourceZipName;

		// Each call instantiates a new object and replaces the reference to any previous one.
		this._learnToDrawResource = ((GameObject)Instantiate(this._prefabResourceBundle.gameObject)).GetComponent<ResourceZipManager>();

        this._learnToDrawResource.SetupZip(learnToDrawResourceUrl, version);
    } 
    #endregion

    public void UnloadResourceBundles()
    {
        if (this._learnToDrawResource != null)
        {
            this._learnToDrawResource.Unload();
        }
    }

    #region Action dispatcher
    void InternetError()
    {
        this.NotifyInternetError.Fire();
    }
    #endregion

    void OnDestroy()
    {
        this.StopAllCoroutines();
    }
}
