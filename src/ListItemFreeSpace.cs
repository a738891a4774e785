/*
 * Settings row for erasing stored videos, guarded by a confirmation. A touch logs an analytics
 * event and opens a two-button alert built from localization keys. Only the right-hand "Yes"
 * button gets an action, so "No" passes null and only dismisses. The confirmed path logs again,
 * erases all videos, deletes badge info, resets the video badge state and disables the random TV
 * button.
 */
using UnityEngine;

public class ListItemFreeSpace : MonoBehaviour
{
    public UILabel _title;
    public SettingsScreenListButton _button;

    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemVideoControlls");
        }

        _button = _button.GetComponent<SettingsScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;
    }

    public void TouchNotificationHandler()
    {
        AnalyticsManager.Instance.LogEvent("Delete videos button clicked in Settings", 
                                           AnalyticsManager.TYPE_FLURRY, 
                                           AnalyticsManager.PRODUCT_MIDALIA);
        WindowsManager.Instance.ShowAlertPopup("SettingsMenuItemVideoControlls",
                                               "AlertPopupEraseAllVideosMsg",
                                               "No",
                                               "Yes",
                                               null,
                                               RightButtonAction);
    }
    
    private void RightButtonAction()
    {
        AnalyticsManager.Instance.LogEvent("Delete videos confirmed in popup", 
                                           AnalyticsManager.TYPE_FLURRY, 
                                           AnalyticsManager.PRODUCT_MIDALIA);
        VideoManager.Instance.EraseAllVideos();
        Syvelix.BravaVo.BadgeManager.DeleteBadgeInfo();
        VideoManager.Instance.ResetVideoBadgeState();
        // The random TV button singleton may be null here; the disable step is then skipped and
        // the erase still counts as done.
        if (RandomTvButton.Instance != null)
        {
            RandomTvButton.Instance.Disable();
        }
    }
}
