// An alert's button: it plays "Select" and fires TouchNotification on a click, as a settings list button does.
public class AlertButton : SettingsScreenListButton
{
}
