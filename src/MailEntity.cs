/*
 * Mail record read from the server. Raw values are converted on demand, and the ITitledMessage
 * accessors expose title, body and time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MailEntity : ITitledMessage
{
    public MailEntity() { }

    public IDictionary<string, object> _id { get; set; }

    /// <summary>
    /// Reads the "$oid" entry of the _id document; the as cast gives null when that value isn't a
    /// string.
    /// </summary>
    public string GetID()
    {
        var _idTry = _id.GetValueOrNull("$oid");
        return _idTry as string;
    }

    /// <summary>
    /// registerTime and expireTime are long values that JavaScriptDateConverter turns into
    /// DateTime.
    /// </summary>
    public DateTime GetRegisterTime()
    {
        return JavaScriptDateConverter.Convert(registerTime);
    }

    public string GetTime()
    {
        // DateTime.ToString formats with the current culture.
        return GetRegisterTime().ToString();
    }

    public DateTime GetExpireTime()
    {
        return JavaScriptDateConverter.Convert(expireTime);
    }

    public string title { get; set; }
    public string message { get; set; }
    public long registerTime { get; set; }
    public long expireTime { get; set; }
    public string status { get; set; }
    public string mailType { get; set; }
    public bool read { get; set; }
    public bool claimed { get; set; }
    public bool deleted { get; set; }
    public string rewardID { get; set; }
    public string arenaLevel { get; set; }

    //ITitledMessage
    public string GetTitle()
    {
        return title;
    }

    public string GetMessageContent()
    {
        return message;
    }

    /// <summary>
    /// Mail has no image or link, so both accessors return an empty string rather than null.
    /// </summary>
    public string GetImageURL()
    {
        return string.Empty;
    }

    public string GetNewsLinkURL()
    {
        return string.Empty;
    }
}
