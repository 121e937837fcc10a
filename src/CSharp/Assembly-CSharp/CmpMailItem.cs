using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// A mail of the mailbox list: subject in its colours, item icon, a new mark, an action mark while it has an
	// action to take, and the selected frame. Prefab Resources/UI/Components/CmpMailItem: children "BG" (TinyButton,
	// UISprite, BoxCollider2D), "Subject" (UILabel, TinyLabel), "ItemIcon" (UISprite), "NewIcon", "ActionIcon",
	// "MailSelectedFG".
	public class CmpMailItem : TinyCmp
	{
		const string CMP_NAME = "CmpMailItem";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public TinyButton BG_TinyButton;
		[NonSerialized] public UILabel Subject_UILabel;
		[NonSerialized] public TinyLabel Subject_TinyLabel;
		[NonSerialized] public UISprite ItemIcon_UISprite;
		[NonSerialized] public Transform NewIcon_T;
		[NonSerialized] public Transform ActionIcon_T;
		[NonSerialized] public Transform MailSelectedFG_T;
		[NonSerialized] public MailInstance mailItem;

		public static CmpMailItem Spawn(Transform parent)
		{
			CmpMailItem cmp = UIComponents.ObjFromPrefab<CmpMailItem>(ref prefab, CMP_NAME, parent) as CmpMailItem;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.BG_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "BG_TinyButton", dic);
				cmp.Subject_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Subject_UILabel", dic);
				cmp.Subject_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Subject_TinyLabel", dic);
				cmp.ItemIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ItemIcon_UISprite", dic);
				cmp.NewIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "NewIcon_T", dic);
				cmp.ActionIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ActionIcon_T", dic);
				cmp.MailSelectedFG_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "MailSelectedFG_T", dic);
			}
			return cmp;
		}

		public void SetContent(MailInstance mail)
		{
			mailItem = mail;
			Subject_UILabel.text = mail.Subject;
			Subject_TinyLabel.SetColorAndStroke(mail.SubjectLabelColor, mail.SubjectStrokeColor);
			ItemIcon_UISprite.spriteName = mail.ItemIcon;
			NewIcon_T.gameObject.SetActive(mail.isNew);
			MailSelectedFG_T.gameObject.SetActive(false);
			CheckAction();
		}

		// the mail has been read
		public void SetIsNew()
		{
			mailItem.isNew = false;
			NewIcon_T.gameObject.SetActive(false);
		}

		public void CheckAction()
		{
			ActionIcon_T.gameObject.SetActive(mailItem.HasAction && !mailItem.dataManaged);
		}

		public override void Destroy()
		{
			base.Destroy();
			mailItem = null;
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
