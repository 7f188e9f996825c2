/*
 * Loads the player's language, using English when the profile says "undefined". It then sets every
 * loaded Text, inactive ones included, to the table entry keyed by its object name, skipping names
 * containing "value".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Localizer : MonoBehaviour
{
    List<Text> labels;
    void Awake()
    {
        // Assign correct locale
        if ( PlayerProfile.Instance.Locale.Equals("undefined"))
        {
            Locale.Load( "en" );
        }
        else
        {
            Locale.Load( PlayerProfile.Instance.Locale );
        }


        labels = new List<Text>(Resources.FindObjectsOfTypeAll<Text>());       
        StartCoroutine(RunOnScene());
    }

    void Start()
    {

    }

    public IEnumerator RunOnScene()
    {
        // Every assignment runs before the first yield, so all labels are set within Awake's
        // StartCoroutine call.
        for(int i = 0; i < labels.Count;i++)
        {
            if(!labels[i].name.Contains("value"))
            {
                labels[i].text = Locale.Get(labels[i].name);
            }
        }

        yield return null;
    }
    
}
