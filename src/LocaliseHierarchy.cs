using UnityEngine;
using TMPro;

/// <summary>
/// On Start, translates every text under this object, including inactive ones, whose content starts
/// with "S_".
/// </summary>
public class LocaliseHierarchy : MonoBehaviour 
{
    void Start() 
    {
        TextMeshProUGUI[] texts = GetComponentsInChildren<TextMeshProUGUI>(true);

        for (int i = 0; i < texts.Length; ++i)
        {
            texts[i].text = texts[i].text.TrimEnd('\r'); //Remove trailing return char, which seems to appear in Unity 5
            // StartsWith is case-sensitive, so only an upper-case "S_" prefix is translated.
            if (texts[i].text.StartsWith("S_"))
            {
                texts[i].text = texts[i].text.ToUpper();
                texts[i].text = LanguageManager.Get( texts[i].text);
            }
        }

        // 3D TextMeshPro is a separate component type from the UGUI one, so it needs its own pass.
        TextMeshPro[] trimesh = GetComponentsInChildren<TextMeshPro>(true);

        for (int i = 0; i < trimesh.Length; ++i)
        {
            trimesh[i].text = trimesh[i].text.TrimEnd('\r'); //Remove trailing return char, which seems to appear in Unity 5
            if (trimesh[i].text.StartsWith("S_"))
            {
                trimesh[i].text = trimesh[i].text.ToUpper();
                trimesh[i].text = LanguageManager.Get(trimesh[i].text);
            }
        }

	}
}
