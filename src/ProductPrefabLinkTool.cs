using UnityEngine;

public class ProductPrefabLinkTool : MonoBehaviour
{
    public GameObject _prefabToLink;

    public GameObject PrefabToLink
    {
        get
        {
            return _prefabToLink;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
}
