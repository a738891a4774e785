/// <summary>
/// Holds a wagon's id and three URLs, plus a VideoBox array that the constructor sets to empty. The
/// only constructor is private, so only code inside the class can create instances, and all five
/// fields are read-only from outside.
/// </summary>
public class VideoWagon
{
    private string _id;
    private string _thumbURL;
    private string _bannerURL;
    private string _collectionURL;
    private VideoBox[] _collection;

    private VideoWagon( string id, string thumbURL, string bannerURL, string collectionURL )
    {
        _id = id;
        _thumbURL = thumbURL;
        _bannerURL = bannerURL;
        _collectionURL = collectionURL;
        _collection = new VideoBox[0];
    }

    public string ID { get { return _id; } }
    public string ThumbURL { get { return _thumbURL; } }
    public string BannerURL { get { return _bannerURL; } }
    public string CollectionURL { get { return _collectionURL; } }
    public VideoBox[] Collection { get { return _collection; } }
}
