/*
 * Holds a video's thumbnail URL, download URL, name and download status.
 */
using UnityEngine;


public class VideoBox
{
    public enum Status
    {
        Empty,
        Downloading,
        Downloaded,
        None
    }

    private string    _thumbURL;
    private string    _downloadURL;
    private string    _name;
    private Status    _status;
    
}
