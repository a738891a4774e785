/*
 * Shows a title and a message set through SetupPopup; its Init and Exit coroutines wait one frame
 * and do nothing more.
 */
using System.Collections;
using Syvelix.BravaVo;
using UnityEngine;

public class WaitingPopup : AbstractPopup
{
    #region exposed screen components fields
    // labels
    public UILabel _title;
    public UILabel _message;
    #endregion

    public void SetupPopup(string title, string message)
    {
        this._title.text = title;
        this._message.text = message;
    }

    #region AbstractPopup methods

    public override IEnumerator Init()
    {
        yield return null;
    }
	
	public override IEnumerator Exit()
    {
        yield return null;
    }
    #endregion
}
