/*
 * Upper-cases the sibling Text's string in Start and again every frame unless isStatic is set, so
 * text assigned later also appears in capitals.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class AllCapsText : MonoBehaviour {

    public bool isStatic = false;
    Text text;

    void Start () {
        text = GetComponent<Text>();
        AllCapsifyText();
    }
	
	void Update () {
        if (!isStatic)
            AllCapsifyText();
	}

    void AllCapsifyText()
    {
        text.text = text.text.ToUpper();
    }
}
