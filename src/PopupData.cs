using System;

/// <summary>
/// A message popup for PopupManager. callback gets true for confirm, false for cancel; the
/// cancel button shows only with bCancel.
/// </summary>
public struct PopupData
{
    public bool bCancel;
    public string headerText;
    public string bodyText;
    public Action<bool> callback;
}
