/*
 * Shows the result of engaging a task and closes itself one second after each showing. Nothing
 * here fills the text fields.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TaskEngageRewardPopup : BasePopup
{
    public Text cashRewardTxt;
    public Text xpRewardTxt;
    public Text supplyConsumedTxt;

    //======================================
    #region MONOBEHAVIOUR_METHODS
    //======================================
    void Awake()
    {
        base.Awake();
    }

    void Start()
    {
        base.Start();
    }

    void Update()
    {
        base.Update();
    }

    void OnEnable()
    {
        base.OnEnable();
        StartCoroutine(HidePopup());
    }

    void OnDisable()
    {
        // Drops a pending timer when the popup is hidden, so each showing gets its own full
        // second.
        StopAllCoroutines();
    }
    #endregion
    //======================================

    IEnumerator HidePopup()
    {
        // Scaled game time, so a changed time scale changes the wait.
        yield return new WaitForSeconds(1);
        CloseDelegate();
    }
}
