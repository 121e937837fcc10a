using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The screen where a new player makes a character: each button steps through the choices of gender, skin, hair
	/// colour, hair style and favourite colour (the global player data); Create makes the account with the server,
	/// takes the new player's data and starts the intro.
	/// </summary>
	public class ScreenCreateChar : UIBase
	{
		public static ScreenCreateChar instance;
		public static readonly string[] GENDERS = { "male", "female" };

		[NonSerialized] public TinyButton Gender_TinyButton;
		[NonSerialized] public TinyButton SkinColor_TinyButton;
		[NonSerialized] public TinyButton HairColor_TinyButton;
		[NonSerialized] public TinyButton HairStyle_TinyButton;
		[NonSerialized] public TinyButton FavouriteColor_TinyButton;
		[NonSerialized] public TinyButton Create_TinyButton;
		[NonSerialized] public UISprite SkinColor_UISprite;
		[NonSerialized] public UISprite HairColor_UISprite;
		[NonSerialized] public UISprite FavouriteColor_UISprite;
		[NonSerialized] public UILabel Gender_UILabel;
		[NonSerialized] public UILabel HairStyle_UILabel;
		[NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;

		[NonSerialized] public ScreenCreateCharState createState;
		int _gender;
		int _skin;
		int _hairColor;
		int _hairStyle;
		int _favouriteColor;

		void Awake()
		{
			instance = this;
			Dictionary<string, Component> d;
			InstaFinderUtils.DicAll(gameObject, out d);
			Gender_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenCreateChar", "Gender_TinyButton", d);
			SkinColor_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenCreateChar", "SkinColor_TinyButton", d);
			HairColor_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenCreateChar", "HairColor_TinyButton", d);
			HairStyle_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenCreateChar", "HairStyle_TinyButton", d);
			FavouriteColor_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenCreateChar", "FavouriteColor_TinyButton", d);
			Create_TinyButton = InstaFinderUtils.SetField<TinyButton>("ScreenCreateChar", "Create_TinyButton", d);
			SkinColor_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenCreateChar", "SkinColor_UISprite", d);
			HairColor_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenCreateChar", "HairColor_UISprite", d);
			FavouriteColor_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenCreateChar", "FavouriteColor_UISprite", d);
			Gender_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenCreateChar", "Gender_UILabel", d);
			HairStyle_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenCreateChar", "HairStyle_UILabel", d);
			Spinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("ScreenCreateChar", "Spinner_TinyUIAnim", d);
			Gender_TinyButton.clickCallback = () => { _gender = (_gender + 1) % GENDERS.Length; Refresh(); };
			SkinColor_TinyButton.clickCallback = () => { _skin = Next(_skin, Data.skinColors.Length); Refresh(); };
			HairColor_TinyButton.clickCallback = () => { _hairColor = Next(_hairColor, Data.hairColors.Length); Refresh(); };
			HairStyle_TinyButton.clickCallback = NextHairStyle;
			FavouriteColor_TinyButton.clickCallback = () => { _favouriteColor = Next(_favouriteColor, Data.favouriteColors.Length); Refresh(); };
			Create_TinyButton.clickCallback = Create;
		}

		static GlobalPlayerDataFile Data { get { return DefManager.globalPlayerDataFile; } }

		static int Next(int index, int count)
		{
			return count > 0 ? (index + 1) % count : 0;
		}

		// the hair styles to buy later are skipped
		void NextHairStyle()
		{
			CharacterHairDef[] styles = Data.characterHairStyles;
			for (int i = 1; i <= styles.Length; i++)
			{
				int candidate = (_hairStyle + i) % styles.Length;
				if (!styles[candidate].mustBuy)
				{
					_hairStyle = candidate;
					break;
				}
			}
			Refresh();
		}

		public override void Init()
		{
			createState = ScreenCreateCharState.Idle;
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
			Create_TinyButton.EnableButton(true);
			Refresh();
			base.Init();
		}

		public override bool SceneCanBeClicked()
		{
			return false;
		}

		static Color ToColor(ColorDef def)
		{
			return new Color(def.color.r, def.color.g, def.color.b, def.color.a);
		}

		void Refresh()
		{
			Gender_UILabel.text = LocalizationManager.GetText("ui_create_char_gender_" + GENDERS[_gender]);
			if (Data.skinColors.Length > 0)
			{
				SkinColor_UISprite.color = ToColor(Data.skinColors[_skin]);
			}
			if (Data.hairColors.Length > 0)
			{
				HairColor_UISprite.color = ToColor(Data.hairColors[_hairColor]);
			}
			if (Data.favouriteColors.Length > 0)
			{
				FavouriteColor_UISprite.color = ToColor(Data.favouriteColors[_favouriteColor]);
			}
			HairStyle_UILabel.text = (_hairStyle + 1).ToString();
		}

		static int IdOf(ColorDef[] defs, int index)
		{
			return defs.Length > 0 ? defs[index].id : 0;
		}

		void Create()
		{
			if (createState != ScreenCreateCharState.Idle)
			{
				return;
			}
			createState = ScreenCreateCharState.CreatingAccount;
			Create_TinyButton.EnableButton(false);
			UIComponents.ShowSpinner(Spinner_TinyUIAnim);
			CreatePlayerData data = new CreatePlayerData
			{
				gender = GENDERS[_gender],
				skinColorId = IdOf(Data.skinColors, _skin),
				hairColorId = IdOf(Data.hairColors, _hairColor),
				hairStyleId = Data.characterHairStyles.Length > 0 ? Data.characterHairStyles[_hairStyle].id : 0,
				favouriteColorId = IdOf(Data.favouriteColors, _favouriteColor)
			};
			PlatformManager.CreatePlayer(data, PlayerCreated);
		}

		void PlayerCreated(PlayerData playerData)
		{
			if (playerData == null)
			{
				createState = ScreenCreateCharState.Idle;
				UIComponents.HideSpinner(Spinner_TinyUIAnim);
				Create_TinyButton.EnableButton(true);
				UI.ShowConfirmation(new ErrorRequest
				{
					title = LocalizationManager.GetText("ui_server_error_title"),
					body = LocalizationManager.GetText("ui_server_check_connection")
				});
				return;
			}
			Game.SetPlayerData(playerData);
			Game.SaveCharacterDisplayDataToDisk(PlayerManager.displayData);
			Game.playerDataNotFound = false;
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
			Game.inTutorial = true;
			Game.StartCR(Game.LoadIntoIntroCR());
			Close();
		}
	}
}
