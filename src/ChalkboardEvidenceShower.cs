using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AdventureCore;

/// <summary>
/// Fills the chalkboard lines with collected evidence and shows the accuse button once enough is
/// collected.
/// </summary>
public class ChalkboardEvidenceShower : MonoBehaviour
{

    [System.Serializable]
    public class ChalkboardEvidenceSource
    {
        public AdventureCore.CounterData EvidenceCounter;
        public string EvidenceText;
    }

    [System.Serializable]
    public class ChalkboardEvidenceUI
    {
        public Text UIText;
        /// <summary>
        /// Counter that holds which EvidenceSources index this line shows; -1 marks an empty line.
        /// </summary>
        public AdventureCore.CounterData EvidenceSourceIndex;
    }

    public List<ChalkboardEvidenceSource> EvidenceSources = new List<ChalkboardEvidenceSource>();
    public List<ChalkboardEvidenceUI> EvidenceUIEntries = new List<ChalkboardEvidenceUI>();

    public Button AccuseButton;
    public AdventureCore.OutcomeSequence AccuseClickOutcome;

    public int NumEvidenceForAccuse = 3;

    // Use this for initialization
    void Awake()
    {
        foreach (ChalkboardEvidenceUI line in EvidenceUIEntries)
        {
            // Texts are cleared here and filled from the counters in Start.
            line.UIText.text = "";
        }
    }

    // Use this for initialization
    void Start()
    {
        UpdateVisibleEvidence();
    }

    public void AccuseButtonClick()
    {
        AccuseClickOutcome.RunSequence();
    }

    public void UpdateVisibleEvidence()
    {
        // Count out how many items of evidence we have
        int numEvidence = 0;

        // Loop through each evidence item...
        for (int iEvidence = 0; iEvidence < EvidenceSources.Count; iEvidence++)
        {
            ChalkboardEvidenceSource evidenceItem = EvidenceSources[iEvidence];

            // If we have the evidence, assign it to the first empty entry we have
            if (evidenceItem.EvidenceCounter.GetValue() > 0)
            {

                numEvidence++;

                // Assign this to an empty index
                int firstEmpty = -1;
                for (int iEvidenceUI = 0; iEvidenceUI < EvidenceUIEntries.Count; iEvidenceUI++)
                {
                    ChalkboardEvidenceUI evidenceUI = EvidenceUIEntries[iEvidenceUI];

                    if (evidenceUI.EvidenceSourceIndex.GetValue() == iEvidence)
                    {
                        evidenceUI.UIText.text = evidenceItem.EvidenceText;
                        // The evidence already has a line, so clearing firstEmpty stops it being
                        // written into a second one.
                        firstEmpty = -1;
                        break;
                    }
                    else if (evidenceUI.EvidenceSourceIndex.GetValue() == -1 && firstEmpty == -1)
                    {
                        firstEmpty = iEvidenceUI;
                    }
                }

                if (firstEmpty != -1)
                {
                    // Didn't find this evidence yet, so assign the first empty spot to this evidence...
                    ChalkboardEvidenceUI evidenceUI = EvidenceUIEntries[firstEmpty];
                    evidenceUI.UIText.text = evidenceItem.EvidenceText;
                    // Storing the index in the counter keeps this line bound to the same evidence
                    // on later updates.
                    evidenceUI.EvidenceSourceIndex.Set(iEvidence);
                }
            }
        }

        // Evaluate: Do we have enough evidence?
        if (numEvidence >= this.NumEvidenceForAccuse)
        {
            this.AccuseButton.gameObject.SetActive(true);
        }
        else
        {
            this.AccuseButton.gameObject.SetActive(false);
        }
    }
}
