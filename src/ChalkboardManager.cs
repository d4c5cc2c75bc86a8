using UnityEngine;

public class ChalkboardManager : MonoBehaviour
{

    private ChalkboardEvidenceShower[] _evidenceShowers = null; // Horrible hack

    public void ShowChalkboard()
    {
        if (_evidenceShowers == null)
        {
            // Horrible hack to get me a new set of this up
            _evidenceShowers = GetComponentsInChildren<ChalkboardEvidenceShower>(true);
        }

        foreach(ChalkboardEvidenceShower evidenceShower in _evidenceShowers)
        {
            // Evidence is refreshed before the board is shown.
            evidenceShower.UpdateVisibleEvidence();
        }

        gameObject.SetActive(true);
    }

    public void HideChalkboard()
    {
        gameObject.SetActive(false);
    }
}
