/*
 * Holds the feedback email and comment labels. Both labels start with localised placeholder text,
 * and a field counts as filled only when its text differs from that placeholder; otherwise the
 * getters return the empty string.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class ListItemEmail : MonoBehaviour
{
    public UILabel _title;
    public UILabel _email;
    public UILabel _msg;

    public UIInput _emailInput;

    private void Awake()
    {
        // Apply Translations
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("FeedbackEmailTitle");
            _email.text = LocationProvider.Instance.GetString("FeedbackEmail");
            _msg.text   = LocationProvider.Instance.GetString("FeedbackEmailMsg");
        }
    }

    public bool IsValidEmail()
    {
        Regex validEmailRegex = new Regex(@"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*"
                            	        + "@"
                                        + @"((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))$");

        Match validEmailMatch = validEmailRegex.Match(_email.text);

        // Test email input matches the above regex
        if (validEmailMatch.Success)
        {
            return true;

        }

        return false;
    }
    
    public bool HasEmail()
    {
        if (!_email.text.Equals(LocationProvider.Instance.GetString("FeedbackEmail")))
        {
            return true;
        }

        return false;
    }

    public bool HasComment()
    {
        if (!_msg.text.Equals(LocationProvider.Instance.GetString("FeedbackEmailMsg")))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Selecting the input lets the user correct the email after the invalid-email alert.
    /// </summary>
    public void SetFocus()
    {
        _emailInput.selected = true;
    }

    public string GetEmailText()
    {
        if (HasEmail())
        {
            return _email.text;
        }

        return string.Empty;
    }

    public string GetCommentText()
    {
        if(HasComment())
        {
            return _msg.text;
        }

        return string.Empty;
    }
}
