/*
 * Each time the panel is enabled, it builds a thumbnail list of the player's owned captains whose
 * command type matches captainCommandType. Thumbnails are cached by CaptainID in captainThumbList.
 * A later enable only refreshes the rank text of a captain it already knows and instantiates the
 * prefab only for a new one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CommandingPanel : BasePanel
{
    public eUnitCommandType captainCommandType;
    public Transform commandingList;
    public Transform captainThumbnailPrefab;

    /// <summary>
    /// Maps CaptainID to its thumbnail instance, so OnEnable never instantiates a second thumbnail
    /// for the same captain.
    /// </summary>
    private Dictionary<string, Transform> captainThumbList = new Dictionary<string, Transform>();

    #region MonoBehaviour CALLBACKS
    void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }
    #endregion


    #region CUSTOM_CALLBACKS
    private void OnEnable()
    {
        List<CaptainInfo> captainsList = MyProfile.Instance.CaptainsMgrObj.CaptainsList.FindAll(x => x.CaptainCommandType == captainCommandType && x.IsOwn == true);
        foreach (CaptainInfo captainInfo in captainsList)
        {
            if (captainThumbList.ContainsKey(captainInfo.CaptainID))
            {
                captainThumbList[captainInfo.CaptainID].Find("captain_rank").
                    GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), captainInfo.CurrentRank);
            }
            else
            {
                // For a new captain, the clone is named by its ID and given rank text. When the
                // texture exists, it also gets an icon sprite covering the whole texture with a
                // centred pivot.
                Transform thumbnailIns = Instantiate(captainThumbnailPrefab);
                thumbnailIns.name = captainInfo.CaptainID;
                thumbnailIns.Find("captain_rank").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), captainInfo.CurrentRank);
                Texture2D tex = Resources.Load("images/captains/listing/" + captainInfo.CaptainImageName) as Texture2D;
                if (tex != null)
                    thumbnailIns.Find("captain_icon").GetComponent<Image>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                captainThumbList.Add(captainInfo.CaptainID, thumbnailIns);
                // Passing false keeps the prefab's local layout rather than preserving its world
                // position under the list.
                thumbnailIns.SetParent(commandingList, false);
            }
        }
    }

    public override void UpdatePanel()
    {
    }
    #endregion
}
