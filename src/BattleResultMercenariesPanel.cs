/*
 * Shows the hired mercenaries of the player and the opponent as thumbnail grids on a battle-result
 * panel. Thumbnails are built in OnEnable from the lists set through the properties and destroyed
 * in OnDisable. An empty-state object is switched on or off depending on whether a grid ended up
 * with any children. The opponent side stays locked until the local player's intelligence center
 * reaches a feature level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleResultMercenariesPanel : BaseUI
{
    [SerializeField]
    private Transform playerMercGrid;
    [SerializeField]
    private Transform opponentMercGrid;
    [SerializeField]
    private Transform mercThumbnailPrefab;
    [SerializeField]
    private Text mercLockInfoTxt;
    [SerializeField]
    private GameObject noPlayerMercTxtObj;
    [SerializeField]
    private GameObject noOpponentMercTxtObj;

    private List<MercenaryInfo> m_playerMercList;
    private List<MercenaryInfo> m_opponentMercList;

    void Awake()
    {
       
        base.Awake();
    }


    void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }

    private void OnEnable()
    {
        AddPlayerMerc();
        AddOpponentMerc();
    }

    /// <summary>
    /// Empties both grids, so the next enable rebuilds them from the current lists rather than
    /// adding to old thumbnails.
    /// </summary>
    private void OnDisable()
    {
        foreach (Transform child in playerMercGrid)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in opponentMercGrid)
        {
            Destroy(child.gameObject);
        }
    }

    private void AddPlayerMerc()
    {
        // Only mercenaries with IsHired set get a thumbnail. The prefab is expected to have a
        // child named merc_img that holds an Image.
        List<MercenaryInfo> fndMercList = m_playerMercList.FindAll(x => x.IsHired == true);
        foreach (MercenaryInfo mercData in fndMercList) // Loop through List with read only
        {
            Transform newMercThumbnail = Instantiate(mercThumbnailPrefab);
            newMercThumbnail.name = mercData.MercenaryID;
            Texture2D mercImg = Resources.Load("images/mercenaries/listing/" + mercData.ImageName) as Texture2D;
            if (mercImg != null)
            {
                newMercThumbnail.Find("merc_img").GetComponent<Image>().sprite = Sprite.Create(mercImg, new Rect(0, 0, mercImg.width, mercImg.height), new Vector2(0.5f, 0.5f));
            }
            newMercThumbnail.SetParent(playerMercGrid, false);
        }

        // The empty-state object depends on the grid's child count, so when there are no hired
        // mercenaries the player grid shows it instead of staying blank.
        if (playerMercGrid.childCount > 0)
        {
            noPlayerMercTxtObj.SetActive(false);
        }
        else
        {
            noPlayerMercTxtObj.SetActive(true);
        }
    }

    private void AddOpponentMerc()
    {
        
        // Opponent mercenaries need MaxUnlockFeatures of at least 5. Below that, the lock message
        // gets 5 as the required level and the empty-state object is hidden, so only the lock
        // message shows.
        if (MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.MaxUnlockFeatures < 5)
        {
            mercLockInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_intel_level_required_txt"), 5);
            noOpponentMercTxtObj.SetActive(false);
            return;
        }
        else
        {
            mercLockInfoTxt.gameObject.SetActive(false);
        }

        List<MercenaryInfo> fndMercList = m_opponentMercList.FindAll(x => x.IsHired == true);
        foreach (MercenaryInfo mercData in fndMercList) // Loop through List with read only
        {
            Transform newMercThumbnail = Instantiate(mercThumbnailPrefab);
            newMercThumbnail.name = mercData.MercenaryID;
            Texture2D mercImg = Resources.Load("images/mercenaries/listing/" + mercData.ImageName) as Texture2D;
            if (mercImg != null)
            {
                newMercThumbnail.Find("merc_img").GetComponent<Image>().sprite = Sprite.Create(mercImg, new Rect(0, 0, mercImg.width, mercImg.height), new Vector2(0.5f, 0.5f));
            }
            newMercThumbnail.SetParent(opponentMercGrid, false);
        }

        if (opponentMercGrid.childCount > 0)
        {
            noOpponentMercTxtObj.SetActive(false);
        }
        else
        {
            noOpponentMercTxtObj.SetActive(true);
        }
    }

    /// <summary>
    /// Both lists are only stored. The player list must be set before enabling, because
    /// AddPlayerMerc calls FindAll on it.
    /// </summary>
    public List<MercenaryInfo> PlayerMercList
    {
        get
        {
            return m_playerMercList;
        }
        set
        {
            m_playerMercList = value;
        }
    }

    public List<MercenaryInfo> OpponentMercList
    {
        get
        {
            return m_opponentMercList;
        }
        set
        {
            m_opponentMercList = value;
        }
    }
}
