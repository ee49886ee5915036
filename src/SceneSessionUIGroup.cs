/*
 * Fills a UI group with one row per scene of a playthrough plus a closing totals row, built by
 * cloning a hidden template row under a numbered header.
 */
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class SceneSessionUIGroup : AbstractMonoBehaviour {
    private const string HEADER_PREFIX = "Playthrough ";
    [SerializeField]
    private SceneSessionUIRow _templateLog;
    [SerializeField]
    private Text _header;

    public void SetLogs(SceneSessionReader.MultipleScenePlaythroughData playthrough, int index) {
        // The template itself stays hidden; each clone is switched on before it is filled.
        _templateLog.gameObject.SetActive(false);
        Clear();
        _header.text = GetHeaderText(index);
        foreach (SceneSessionReader.SingleScenePlaythroughData scene in playthrough.scenes) {
            SceneSessionUIRow row = Instantiate(_templateLog, transform);
            row.gameObject.SetActive(true);
            row.SetLog(scene);
        }
        SceneSessionUIRow totalLog = Instantiate(_templateLog, transform);
        totalLog.gameObject.SetActive(true);
        totalLog.SetLogTotal(playthrough);
    }

    private void Clear() {
        _header.gameObject.SetActive(false);
        // The template, hidden in SetLogs, and the header are both inactive while the children are
        // destroyed.
        gameObject.DestroyChildren();
        _header.gameObject.SetActive(true);
    }

    private static string GetHeaderText(int index) {
        // The index is shown as given: 0 gives "Playthrough 0".
        return HEADER_PREFIX + index.ToString();
    }
}
