/*
 * Settings row that starts a restore flow, shown only when the current content location code is
 * "BR". Elsewhere Awake deactivates the whole object and its children. A touch closes settings
 * through the back button and asks the restore factory for a controller, passing an empty string,
 * null and the Blue flow template. It calls Restore only when a controller is returned.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class ListItemRestoreSms : MonoBehaviour
{
    public UILabel _title;
    public SettingsScreenListButton _button;

    public SettingsScreenBackButton _settingsBackButton;

    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemRestoreSms");
        }

        _button = _button.GetComponent<SettingsScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;

        if (!ShowRestoreItem())
        {
            gameObject.SetActiveRecursively(false);
        }
    }

    public void TouchNotificationHandler()
    {
        _settingsBackButton.TouchNotification();
        RestoreController controller =
            RestoreFactory.CreateRestoreController(string.Empty, null, SubscriptionAction.SubscriptionPopupFlowTemplate.Blue);
        
        if (controller != null)
        {
            controller.Restore();
        }
    }

    /// <summary>
    /// Equals here is an ordinal, case-sensitive comparison, so only the exact code "BR" matches.
    /// </summary>
    private bool ShowRestoreItem()
    {
        return LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("BR");
    }
}
