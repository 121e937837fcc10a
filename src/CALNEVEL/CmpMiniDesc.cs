/*
 * Shows a small panel with a caller-given title and background colour, and a localized description
 * chosen by attribute index. Refresh rebuilds the description, and it runs again whenever the
 * language changes.
 */
using UnityEngine;

using CALNEVEL;
using CALNEVEL.Utils;


namespace CALNEVEL {
public class CmpMiniDesc : TinyCmp {
    public static GameObject prefab;
    public UIWidget     main;
    public UISprite     bg;
    public UILabel      body;
    public UILabel      title;

	public const string cmpName = "CmpMiniDesc";

	public static CmpMiniDesc Spawn(Transform parent) {
		var cmp		= UIComponents.ObjFromPrefab<CmpMiniDesc>(ref prefab, cmpName, parent) as CmpMiniDesc;
		// Name and child references are set only when bg is still unset, so an instance that
		// already has them skips this block.
		if (cmp.bg == null) {
			cmp.transform.name	= cmpName;
			cmp.main	= cmp.transform.GetComponent<UIWidget>();
			cmp.title	= cmp.transform.Find("title").GetComponent<UILabel>();
			cmp.body	= cmp.transform.Find("body").GetComponent<UILabel>();
			cmp.bg	= cmp.transform.Find("bg").GetComponent<UISprite>();
		}
        return cmp;
    }

    int			_attributeIndex;

    public void SetProperties(string title, int attributeIndex, Color bgColor) {
        _attributeIndex     = attributeIndex;
        this.title.text     = title;
        bg.color            = bgColor;
        Refresh();
    }

    public void Refresh() {
        // The key is built from the index, so index 3 reads "ui_attrib_desc_3".
        body.text = Game.TEXT("ui_attrib_desc_" + _attributeIndex);
    }

    /// <summary>
    /// Only the body is looked up again. The title keeps the text passed to SetProperties.
    /// </summary>
    public override void LocalizationChanged(LocalizedLanguage newLanguage) {
        base.LocalizationChanged(newLanguage);
        Refresh();
    }

    public override void Destroy() {
        base.Destroy();
        ObjectPooling.Despawn(this, cmpName);
    }
}
}
