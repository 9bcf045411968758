/*
 * Sets a label's text or a sprite's name from a per-language array whenever the object is enabled,
 * so re-enabling it picks up a changed SysData.languageId.
 */
using UnityEngine;

public class LanguageSet : MonoBehaviour
{
    [SerializeField]
    private ObjType objType;
    [SerializeField]
    private string[] dataStr;

    private void OnEnable()
    {
        switch (objType)
        {
            case ObjType.Text:
                // dataStr needs an entry at every language index used, or the lookup throws
                // IndexOutOfRangeException.
                GetComponent<UILabel>().text = dataStr[SysData.languageId];
                break;
            case ObjType.Sprite:
                GetComponent<UISprite>().spriteName = dataStr[SysData.languageId];
                break;
            default:
                break;
        }
    }

    void Update()
    {

    }

    private enum ObjType
    {
        Text,
        Sprite,
    }
}
