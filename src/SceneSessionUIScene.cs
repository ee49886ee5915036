/*
 * Drives the session log screen. It parses the stored session data and rebuilds one group per
 * recorded playthrough under a content parent. It also offers navigation back to the menu and a
 * two-press clear of all session data.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneSessionUIScene : AbstractMonoBehaviour
{
    [Header("UI Elements")]
    [SerializeField] private Text _clearButton;
    [SerializeField] private RectTransform _contentParent;

    [Header("UI Templates")]
    [SerializeField] private SceneSessionUIGroup _templateLogList;

    private SceneSessionReader _reader;

    private bool _confirmClear;

    protected override void Awake()
    {
        base.Awake();
        // Forces portrait orientation while this screen is loaded.
        Screen.orientation = ScreenOrientation.Portrait;
    }

    protected override void Start()
    {
        base.Start();
        // The template stays inactive, so only its clones are shown.
        _templateLogList.gameObject.SetActive(false);
        _reader = new SceneSessionReader();
        RenderUI();
    }

    protected override void Update()
    {
        base.Update();
    }

    private void RenderUI()
    {
        // Parsing again on every render picks up changes such as a clear done just before.
        _reader.ParseData();
        ClearContent();
        for (int i = 0; i < _reader.playthroughs.Length; i++)
        {
            var playthrough = _reader.playthroughs[i];
            var logListUI = Instantiate(_templateLogList, _contentParent);
            logListUI.gameObject.SetActive(true);
            // Playthroughs are numbered from 1 in display order.
            logListUI.SetLogs(playthrough, i + 1);
        }
    }

    private void ClearContent()
    {
        _contentParent.DestroyChildren();
    }

    public void BackToMainMenu()
    {
        SceneLoader.LoadScene(Scenes.scene_menu);
    }

    /// <summary>
    /// The first press arms the clear and changes the label to "Sure?" in the link color. If there
    /// is no second press within 3 seconds, the label and flag revert. A second press while armed
    /// wipes the data, re-renders the list and resets the button.
    /// </summary>
    public void Clear()
    {
        if (!_confirmClear)
        {
            _clearButton.text = "<color=#" + GameConstants.LINK_COLOR.ToHex() + ">Sure?</color>";
            _confirmClear = true;
            TimeDelayedCallback(3f, () =>
            {
                if (_confirmClear)
                {
                    _confirmClear = false;
                    _clearButton.text = "Clear";
                }
            });
        }
        else
        {
            SceneSessionData.Data.Clear();
            RenderUI();
            _confirmClear = false;
            _clearButton.text = "Clear";
        }
    }
}
