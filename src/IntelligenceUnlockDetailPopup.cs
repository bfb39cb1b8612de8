/*
 * A popup with no content logic of its own: it forwards each Unity lifecycle call to BasePopup,
 * and both its close and OK buttons close it and then play the back-or-close clip.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntelligenceUnlockDetailPopup : BasePopup
{
    #region Methods in Monobehaviour
    new void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    new void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    new void Update()
    {
        base.Update();
    }

    new void OnEnable()
    {
        base.OnEnable();
    }
    #endregion

    #region Delegate methods
    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }

    public void OkBtnDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
    #endregion

}
