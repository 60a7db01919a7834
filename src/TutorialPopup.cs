using DarkTonic.MasterAudio;
using Fabric.Answers;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 튜토리얼 팝업
/// </summary>
public class TutorialPopup : DGPopup
{
    #region Field
    public Action onClose = null;

    #endregion

    #region Private Method
    /// <summary>
    /// 팝업 닫기
    /// </summary>
    public override void Close()
    {
        if (onClose != null)
        {
            onClose();
            onClose = null;
        }

        base.Close();
    }

    /// <summary>
    /// 백버튼 대응
    /// </summary>
    public override void OnBackButtonPressed()
    {
    }
    #endregion
}
