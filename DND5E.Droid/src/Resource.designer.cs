#pragma warning disable 1591

namespace DND5E.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues()
		{
			global::AuditApp.Android.Resource.Id.intercept_suggestion_comment = global::DND5E.Droid.Resource.Id.intercept_suggestion_comment;
			global::AuditApp.Android.Resource.Id.intercept_suggestion_done = global::DND5E.Droid.Resource.Id.intercept_suggestion_done;
			global::AuditApp.Android.Resource.Id.intercept_suggestion_header = global::DND5E.Droid.Resource.Id.intercept_suggestion_header;
			global::AuditApp.Android.Resource.Id.intercept_suggestion_id = global::DND5E.Droid.Resource.Id.intercept_suggestion_id;
			global::AuditApp.Android.Resource.Layout.intercept_suggestion_layout = global::DND5E.Droid.Resource.Layout.intercept_suggestion_layout;
			global::AuditApp.Android.Resource.String.library_name = global::DND5E.Droid.Resource.String.library_name;
			global::AuditApp.Android.Resource.Style.intercept_suggestion_background = global::DND5E.Droid.Resource.Style.intercept_suggestion_background;
			global::AuditApp.Android.Resource.Style.intercept_suggestion_commentstyle = global::DND5E.Droid.Resource.Style.intercept_suggestion_commentstyle;
			global::AuditApp.Android.Resource.Style.intercept_suggestion_donebuttonstyle = global::DND5E.Droid.Resource.Style.intercept_suggestion_donebuttonstyle;
			global::AuditApp.Android.Resource.Style.intercept_suggestion_headerstyle = global::DND5E.Droid.Resource.Style.intercept_suggestion_headerstyle;
			global::AuditApp.Android.Resource.Style.intercept_suggestion_idstyle = global::DND5E.Droid.Resource.Style.intercept_suggestion_idstyle;
			global::MvvmCross.Binding.Droid.Resource.Attribute.MvxBind = global::DND5E.Droid.Resource.Attribute.MvxBind;
			global::MvvmCross.Binding.Droid.Resource.Attribute.MvxDropDownItemTemplate = global::DND5E.Droid.Resource.Attribute.MvxDropDownItemTemplate;
			global::MvvmCross.Binding.Droid.Resource.Attribute.MvxGroupItemTemplate = global::DND5E.Droid.Resource.Attribute.MvxGroupItemTemplate;
			global::MvvmCross.Binding.Droid.Resource.Attribute.MvxItemTemplate = global::DND5E.Droid.Resource.Attribute.MvxItemTemplate;
			global::MvvmCross.Binding.Droid.Resource.Attribute.MvxLang = global::DND5E.Droid.Resource.Attribute.MvxLang;
			global::MvvmCross.Binding.Droid.Resource.Attribute.MvxSource = global::DND5E.Droid.Resource.Attribute.MvxSource;
			global::MvvmCross.Binding.Droid.Resource.Attribute.MvxTemplate = global::DND5E.Droid.Resource.Attribute.MvxTemplate;
			global::MvvmCross.Binding.Droid.Resource.Id.MvvmCrossTagId = global::DND5E.Droid.Resource.Id.MvvmCrossTagId;
			global::MvvmCross.Binding.Droid.Resource.Id.MvxBindingTagUnique = global::DND5E.Droid.Resource.Id.MvxBindingTagUnique;
			global::MvvmCross.Binding.Droid.Resource.Styleable.MvxBinding = global::DND5E.Droid.Resource.Styleable.MvxBinding;
			global::MvvmCross.Binding.Droid.Resource.Styleable.MvxBinding_MvxBind = global::DND5E.Droid.Resource.Styleable.MvxBinding_MvxBind;
			global::MvvmCross.Binding.Droid.Resource.Styleable.MvxBinding_MvxLang = global::DND5E.Droid.Resource.Styleable.MvxBinding_MvxLang;
			global::MvvmCross.Binding.Droid.Resource.Styleable.MvxControl = global::DND5E.Droid.Resource.Styleable.MvxControl;
			global::MvvmCross.Binding.Droid.Resource.Styleable.MvxControl_MvxTemplate = global::DND5E.Droid.Resource.Styleable.MvxControl_MvxTemplate;
			global::MvvmCross.Binding.Droid.Resource.Styleable.MvxExpandableListView = global::DND5E.Droid.Resource.Styleable.MvxExpandableListView;
			global::MvvmCross.Binding.Droid.Resource.Styleable.MvxExpandableListView_MvxGroupItemTemplate = global::DND5E.Droid.Resource.Styleable.MvxExpandableListView_MvxGroupItemTemplate;
			global::MvvmCross.Binding.Droid.Resource.Styleable.MvxImageView = global::DND5E.Droid.Resource.Styleable.MvxImageView;
			global::MvvmCross.Binding.Droid.Resource.Styleable.MvxImageView_MvxSource = global::DND5E.Droid.Resource.Styleable.MvxImageView_MvxSource;
			global::MvvmCross.Binding.Droid.Resource.Styleable.MvxListView = global::DND5E.Droid.Resource.Styleable.MvxListView;
			global::MvvmCross.Binding.Droid.Resource.Styleable.MvxListView_MvxDropDownItemTemplate = global::DND5E.Droid.Resource.Styleable.MvxListView_MvxDropDownItemTemplate;
			global::MvvmCross.Binding.Droid.Resource.Styleable.MvxListView_MvxItemTemplate = global::DND5E.Droid.Resource.Styleable.MvxListView_MvxItemTemplate;
			global::MvvmCross.Plugins.Sqlite.Droid.Resource.String.ApplicationName = global::DND5E.Droid.Resource.String.ApplicationName;
			global::MvvmCross.Plugins.Sqlite.Droid.Resource.String.Hello = global::DND5E.Droid.Resource.String.Hello;
			global::SQLite.Net.Platform.XamarinAndroid.Resource.String.ApplicationName = global::DND5E.Droid.Resource.String.ApplicationName;
			global::SQLite.Net.Platform.XamarinAndroid.Resource.String.Hello = global::DND5E.Droid.Resource.String.Hello;
		}
		
		public class Attribute
		{
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
			
			// aapt resource value: 0x7f010000
			public const int MvxBind = 2130771968;
			
			// aapt resource value: 0x7f010004
			public const int MvxDropDownItemTemplate = 2130771972;
			
			// aapt resource value: 0x7f010005
			public const int MvxGroupItemTemplate = 2130771973;
			
			// aapt resource value: 0x7f010003
			public const int MvxItemTemplate = 2130771971;
			
			// aapt resource value: 0x7f010001
			public const int MvxLang = 2130771969;
			
			// aapt resource value: 0x7f010006
			public const int MvxSource = 2130771974;
			
			// aapt resource value: 0x7f010002
			public const int MvxTemplate = 2130771970;
		}
		
		public class Drawable
		{
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
			
			// aapt resource value: 0x7f02003f
			public const int AccessoryIcon366x328 = 2130837567;
			
			// aapt resource value: 0x7f020000
			public const int Advantage_HD = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int Adventure_Icon_HD = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int arrow_down = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int arrow_left = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int arrow_right = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int arrow_up = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int Battle_Icon_HD = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int Blinded_HD = 2130837511;
			
			// aapt resource value: 0x7f020040
			public const int BlindIcon = 2130837568;
			
			// aapt resource value: 0x7f020008
			public const int Camp_Icon_HD = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int Charmed_HD = 2130837513;
			
			// aapt resource value: 0x7f020041
			public const int CharmIcon = 2130837569;
			
			// aapt resource value: 0x7f02000a
			public const int D20_HD = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int Dead_HD = 2130837515;
			
			// aapt resource value: 0x7f020042
			public const int DeadIcon = 2130837570;
			
			// aapt resource value: 0x7f02000c
			public const int Deafened_HD = 2130837516;
			
			// aapt resource value: 0x7f020043
			public const int DeafIcon = 2130837571;
			
			// aapt resource value: 0x7f02000d
			public const int Disadvantage_HD = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int DMSplash = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int email_talbevio = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int Encounter_Icon_HD = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int fb_talbevio = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int Frightened_HD = 2130837522;
			
			// aapt resource value: 0x7f020044
			public const int FrightenedIcon = 2130837572;
			
			// aapt resource value: 0x7f020013
			public const int Grappled_HD = 2130837523;
			
			// aapt resource value: 0x7f020045
			public const int GrappledIcon = 2130837573;
			
			// aapt resource value: 0x7f020014
			public const int icon = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int icon_action = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int icon_add = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int icon_copy = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int icon_d20 = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int icon_default_image = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int icon_delete = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int icon_down = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int icon_edit = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int icon_gear = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int icon_health = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int icon_load = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int icon_preview = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int icon_save = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int icon_search = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int icon_speed = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int icon_text = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int icon_track = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int icon_trait = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int icon_up = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int icon_upload = 2130837544;
			
			// aapt resource value: 0x7f020029
			public const int Incapacitated_HD = 2130837545;
			
			// aapt resource value: 0x7f020046
			public const int IncapacitatedIcon = 2130837574;
			
			// aapt resource value: 0x7f02002a
			public const int indicator_darkblue = 2130837546;
			
			// aapt resource value: 0x7f02002b
			public const int indicator_green = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int indicator_lightblue = 2130837548;
			
			// aapt resource value: 0x7f02002d
			public const int indicator_lightyellow = 2130837549;
			
			// aapt resource value: 0x7f02002e
			public const int indicator_orange = 2130837550;
			
			// aapt resource value: 0x7f02002f
			public const int indicator_red = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int Invisible_HD = 2130837552;
			
			// aapt resource value: 0x7f020047
			public const int InvisibleIcon = 2130837575;
			
			// aapt resource value: 0x7f020031
			public const int Monster_Icon_HD = 2130837553;
			
			// aapt resource value: 0x7f020032
			public const int Note_Icon_HD = 2130837554;
			
			// aapt resource value: 0x7f020033
			public const int Options_Icon_HD = 2130837555;
			
			// aapt resource value: 0x7f020034
			public const int Paralyzed_HD = 2130837556;
			
			// aapt resource value: 0x7f020048
			public const int ParalyzedIcon = 2130837576;
			
			// aapt resource value: 0x7f020035
			public const int Petrified_HD = 2130837557;
			
			// aapt resource value: 0x7f020049
			public const int PetrifiedIcon = 2130837577;
			
			// aapt resource value: 0x7f020036
			public const int Player_Icon_HD = 2130837558;
			
			// aapt resource value: 0x7f020037
			public const int Poison_HD = 2130837559;
			
			// aapt resource value: 0x7f02004a
			public const int PoisonIcon = 2130837578;
			
			// aapt resource value: 0x7f020038
			public const int Prone_HD = 2130837560;
			
			// aapt resource value: 0x7f02004b
			public const int ProneIcon = 2130837579;
			
			// aapt resource value: 0x7f020039
			public const int Restrained_HD = 2130837561;
			
			// aapt resource value: 0x7f02004c
			public const int RestrainedIcon = 2130837580;
			
			// aapt resource value: 0x7f02003a
			public const int Slowed_HD = 2130837562;
			
			// aapt resource value: 0x7f02004d
			public const int SlowedIcon = 2130837581;
			
			// aapt resource value: 0x7f02003b
			public const int Spell_HD = 2130837563;
			
			// aapt resource value: 0x7f02003c
			public const int Stunned_HD = 2130837564;
			
			// aapt resource value: 0x7f02004e
			public const int StunnedIcon = 2130837582;
			
			// aapt resource value: 0x7f02003d
			public const int Tools_Icon_HD = 2130837565;
			
			// aapt resource value: 0x7f02003e
			public const int Unconscious_HD = 2130837566;
			
			// aapt resource value: 0x7f02004f
			public const int UnconsciousIcon = 2130837583;
		}
		
		public class Id
		{
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
			
			// aapt resource value: 0x7f050015
			public const int ActionSearchButton = 2131034133;
			
			// aapt resource value: 0x7f050016
			public const int ActionsList = 2131034134;
			
			// aapt resource value: 0x7f050041
			public const int CombatConditionsViewConditionList = 2131034177;
			
			// aapt resource value: 0x7f050042
			public const int CombatantCombatView = 2131034178;
			
			// aapt resource value: 0x7f050020
			public const int CurrentActionList = 2131034144;
			
			// aapt resource value: 0x7f05001f
			public const int CurrentCombatantActionSelection = 2131034143;
			
			// aapt resource value: 0x7f050043
			public const int MainCombatListView = 2131034179;
			
			// aapt resource value: 0x7f050000
			public const int MvvmCrossTagId = 2131034112;
			
			// aapt resource value: 0x7f050001
			public const int MvxBindingTagUnique = 2131034113;
			
			// aapt resource value: 0x7f050044
			public const int NoteDetailsImageButtonSpace = 2131034180;
			
			// aapt resource value: 0x7f050025
			public const int SelectedActionList = 2131034149;
			
			// aapt resource value: 0x7f050024
			public const int SelectedCombatantActionSelection = 2131034148;
			
			// aapt resource value: 0x7f05000a
			public const int actionResolutionCombatantList = 2131034122;
			
			// aapt resource value: 0x7f050045
			public const int actionSelectionListForCurrentCombatant = 2131034181;
			
			// aapt resource value: 0x7f050046
			public const int actionSelectionListForSelectedCombatant = 2131034182;
			
			// aapt resource value: 0x7f05000f
			public const int adventureName = 2131034127;
			
			// aapt resource value: 0x7f050010
			public const int adventuresList = 2131034128;
			
			// aapt resource value: 0x7f050047
			public const int adventuresViewLoginButton = 2131034183;
			
			// aapt resource value: 0x7f05001a
			public const int backButton = 2131034138;
			
			// aapt resource value: 0x7f050007
			public const int buttonWrapper = 2131034119;
			
			// aapt resource value: 0x7f050013
			public const int campList = 2131034131;
			
			// aapt resource value: 0x7f050014
			public const int cardHeader = 2131034132;
			
			// aapt resource value: 0x7f05000b
			public const int checkBox1 = 2131034123;
			
			// aapt resource value: 0x7f050019
			public const int combatList = 2131034137;
			
			// aapt resource value: 0x7f050037
			public const int combatant_hp = 2131034167;
			
			// aapt resource value: 0x7f050038
			public const int combatant_init = 2131034168;
			
			// aapt resource value: 0x7f050033
			public const int combatant_item_container = 2131034163;
			
			// aapt resource value: 0x7f05003a
			public const int combatant_list_mini = 2131034170;
			
			// aapt resource value: 0x7f050039
			public const int combatant_name = 2131034169;
			
			// aapt resource value: 0x7f050036
			public const int combatant_photo = 2131034166;
			
			// aapt resource value: 0x7f050048
			public const int combatants = 2131034184;
			
			// aapt resource value: 0x7f050017
			public const int conditionList = 2131034135;
			
			// aapt resource value: 0x7f05003c
			public const int condition_item_container = 2131034172;
			
			// aapt resource value: 0x7f05003d
			public const int conidtion_image = 2131034173;
			
			// aapt resource value: 0x7f050003
			public const int contentWrapper = 2131034115;
			
			// aapt resource value: 0x7f05001c
			public const int currentCombatant = 2131034140;
			
			// aapt resource value: 0x7f05001d
			public const int currentCombatantCardHeader = 2131034141;
			
			// aapt resource value: 0x7f050049
			public const int currentCombatantConditions = 2131034185;
			
			// aapt resource value: 0x7f05004a
			public const int currentCombatantViewActionList = 2131034186;
			
			// aapt resource value: 0x7f05001e
			public const int currentCombatant_conditions = 2131034142;
			
			// aapt resource value: 0x7f050028
			public const int diceRollerClose = 2131034152;
			
			// aapt resource value: 0x7f05002a
			public const int diceRollerHeaderImage = 2131034154;
			
			// aapt resource value: 0x7f05002b
			public const int diceRollerTitle = 2131034155;
			
			// aapt resource value: 0x7f05003b
			public const int dragAfterLine = 2131034171;
			
			// aapt resource value: 0x7f050035
			public const int dragBeforeLine = 2131034165;
			
			// aapt resource value: 0x7f050011
			public const int dropboxDownloadButton = 2131034129;
			
			// aapt resource value: 0x7f050012
			public const int dropboxLoginButton = 2131034130;
			
			// aapt resource value: 0x7f050006
			public const int endButton = 2131034118;
			
			// aapt resource value: 0x7f05004b
			public const int frame = 2131034187;
			
			// aapt resource value: 0x7f05000e
			public const int headerAdventureName = 2131034126;
			
			// aapt resource value: 0x7f050009
			public const int headerImage = 2131034121;
			
			// aapt resource value: 0x7f050008
			public const int headerTitle = 2131034120;
			
			// aapt resource value: 0x7f050002
			public const int headerWrapper = 2131034114;
			
			// aapt resource value: 0x7f05002c
			public const int imageButton1 = 2131034156;
			
			// aapt resource value: 0x7f050032
			public const int imageView1 = 2131034162;
			
			// aapt resource value: 0x7f050030
			public const int intercept_suggestion_comment = 2131034160;
			
			// aapt resource value: 0x7f050031
			public const int intercept_suggestion_done = 2131034161;
			
			// aapt resource value: 0x7f05002e
			public const int intercept_suggestion_header = 2131034158;
			
			// aapt resource value: 0x7f05002f
			public const int intercept_suggestion_id = 2131034159;
			
			// aapt resource value: 0x7f05004c
			public const int line1 = 2131034188;
			
			// aapt resource value: 0x7f05004d
			public const int line2 = 2131034189;
			
			// aapt resource value: 0x7f050027
			public const int linearLayout1 = 2131034151;
			
			// aapt resource value: 0x7f05004e
			public const int list = 2131034190;
			
			// aapt resource value: 0x7f050005
			public const int listWrapper = 2131034117;
			
			// aapt resource value: 0x7f05004f
			public const int logs = 2131034191;
			
			// aapt resource value: 0x7f050026
			public const int logsList = 2131034150;
			
			// aapt resource value: 0x7f050034
			public const int name = 2131034164;
			
			// aapt resource value: 0x7f050004
			public const int newButton = 2131034116;
			
			// aapt resource value: 0x7f05001b
			public const int nextButton = 2131034139;
			
			// aapt resource value: 0x7f05003f
			public const int noteDetailBody = 2131034175;
			
			// aapt resource value: 0x7f050040
			public const int playerList = 2131034176;
			
			// aapt resource value: 0x7f05003e
			public const int playerPreviewButton = 2131034174;
			
			// aapt resource value: 0x7f05000c
			public const int previewLayout = 2131034124;
			
			// aapt resource value: 0x7f050050
			public const int rollEntry = 2131034192;
			
			// aapt resource value: 0x7f050029
			public const int rollResults = 2131034153;
			
			// aapt resource value: 0x7f05000d
			public const int rollTextView = 2131034125;
			
			// aapt resource value: 0x7f050021
			public const int selectedCombatant = 2131034145;
			
			// aapt resource value: 0x7f050022
			public const int selectedCombatantCardHeader = 2131034146;
			
			// aapt resource value: 0x7f050051
			public const int selectedCombatantConditions = 2131034193;
			
			// aapt resource value: 0x7f050052
			public const int selectedCombatantViewActionList = 2131034194;
			
			// aapt resource value: 0x7f050023
			public const int selectedCombatant_conditions = 2131034147;
			
			// aapt resource value: 0x7f05002d
			public const int textView1 = 2131034157;
			
			// aapt resource value: 0x7f050018
			public const int textView2 = 2131034136;
		}
		
		public class Layout
		{
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
			
			// aapt resource value: 0x7f030000
			public const int AboutView = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int ActionFromSpellView = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int ActionFromWeaponView = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int ActionMaintenanceView = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int ActionResolutionAutoHitView = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int ActionResolutionSaveView = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int ActionResolutionSimpleView = 2130903046;
			
			// aapt resource value: 0x7f030058
			public const int ActionResolutionStandardView = 2130903128;
			
			// aapt resource value: 0x7f030007
			public const int ActionResolutionView = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int ActionsListView = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int ActionsTypeSelectionView = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int AdventureCreateView = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int AdventureDownloadView = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int AdventuresView = 2130903052;
			
			// aapt resource value: 0x7f030059
			public const int BattleView = 2130903129;
			
			// aapt resource value: 0x7f03000d
			public const int CampView = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int CombatAddMonsterView = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int CombatantCardView = 2130903055;
			
			// aapt resource value: 0x7f030010
			public const int CombatantCardViewCopy = 2130903056;
			
			// aapt resource value: 0x7f03005a
			public const int CombatConditionsView = 2130903130;
			
			// aapt resource value: 0x7f030011
			public const int CombatConditionView = 2130903057;
			
			// aapt resource value: 0x7f030012
			public const int CombatConfigureCombatants = 2130903058;
			
			// aapt resource value: 0x7f03005b
			public const int CombatConfigureCombatantsView = 2130903131;
			
			// aapt resource value: 0x7f030013
			public const int CombatDamageHealingView = 2130903059;
			
			// aapt resource value: 0x7f03005c
			public const int CombatOptionsList = 2130903132;
			
			// aapt resource value: 0x7f030014
			public const int CombatOptionsListView = 2130903060;
			
			// aapt resource value: 0x7f030015
			public const int CombatView = 2130903061;
			
			// aapt resource value: 0x7f030016
			public const int CombatViewAlt = 2130903062;
			
			// aapt resource value: 0x7f03005d
			public const int Confirmation = 2130903133;
			
			// aapt resource value: 0x7f030017
			public const int ConfirmationView = 2130903063;
			
			// aapt resource value: 0x7f03005e
			public const int CreateAdventureView = 2130903134;
			
			// aapt resource value: 0x7f030018
			public const int DiceRollerView = 2130903064;
			
			// aapt resource value: 0x7f030019
			public const int EncounterMaintenanceView = 2130903065;
			
			// aapt resource value: 0x7f03001a
			public const int EncounterMonstersView = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public const int EncountersView = 2130903067;
			
			// aapt resource value: 0x7f03001c
			public const int FirstView = 2130903068;
			
			// aapt resource value: 0x7f03001d
			public const int FreewareView = 2130903069;
			
			// aapt resource value: 0x7f03001e
			public const int HoardTreasureView = 2130903070;
			
			// aapt resource value: 0x7f03001f
			public const int IndividualTreasureView = 2130903071;
			
			// aapt resource value: 0x7f030020
			public const int intercept_suggestion_layout = 2130903072;
			
			// aapt resource value: 0x7f030021
			public const int item_action = 2130903073;
			
			// aapt resource value: 0x7f030022
			public const int item_action_lookup = 2130903074;
			
			// aapt resource value: 0x7f030023
			public const int item_action_name = 2130903075;
			
			// aapt resource value: 0x7f030024
			public const int item_action_name_small = 2130903076;
			
			// aapt resource value: 0x7f030025
			public const int item_action_target_generic = 2130903077;
			
			// aapt resource value: 0x7f030026
			public const int item_action_target_normal = 2130903078;
			
			// aapt resource value: 0x7f030027
			public const int item_action_target_save = 2130903079;
			
			// aapt resource value: 0x7f030028
			public const int item_adventure = 2130903080;
			
			// aapt resource value: 0x7f030029
			public const int item_adventure_noicons = 2130903081;
			
			// aapt resource value: 0x7f03002a
			public const int item_card_action = 2130903082;
			
			// aapt resource value: 0x7f03002b
			public const int item_card_trait = 2130903083;
			
			// aapt resource value: 0x7f03002c
			public const int item_combatant = 2130903084;
			
			// aapt resource value: 0x7f03002d
			public const int item_combatant_camp = 2130903085;
			
			// aapt resource value: 0x7f03002e
			public const int item_combatant_configure = 2130903086;
			
			// aapt resource value: 0x7f03002f
			public const int item_condition = 2130903087;
			
			// aapt resource value: 0x7f030030
			public const int item_condition_mini = 2130903088;
			
			// aapt resource value: 0x7f030031
			public const int item_condition_normal = 2130903089;
			
			// aapt resource value: 0x7f03005f
			public const int item_condition_target = 2130903135;
			
			// aapt resource value: 0x7f030032
			public const int item_damage_roll = 2130903090;
			
			// aapt resource value: 0x7f030033
			public const int item_dropbox_file = 2130903091;
			
			// aapt resource value: 0x7f030034
			public const int item_encounter = 2130903092;
			
			// aapt resource value: 0x7f030035
			public const int item_encounter_monster_add = 2130903093;
			
			// aapt resource value: 0x7f030036
			public const int item_encounter_monster_remove = 2130903094;
			
			// aapt resource value: 0x7f030037
			public const int item_monster = 2130903095;
			
			// aapt resource value: 0x7f030038
			public const int item_monster_combat_add = 2130903096;
			
			// aapt resource value: 0x7f030039
			public const int item_monster_database = 2130903097;
			
			// aapt resource value: 0x7f03003a
			public const int item_monster_fromadventure = 2130903098;
			
			// aapt resource value: 0x7f03003b
			public const int item_name = 2130903099;
			
			// aapt resource value: 0x7f03003c
			public const int item_note = 2130903100;
			
			// aapt resource value: 0x7f03003d
			public const int item_player = 2130903101;
			
			// aapt resource value: 0x7f03003e
			public const int item_player_fromadventure = 2130903102;
			
			// aapt resource value: 0x7f03003f
			public const int item_player_initiative = 2130903103;
			
			// aapt resource value: 0x7f030040
			public const int item_rollresult = 2130903104;
			
			// aapt resource value: 0x7f030041
			public const int item_spell_action = 2130903105;
			
			// aapt resource value: 0x7f030042
			public const int item_tracker = 2130903106;
			
			// aapt resource value: 0x7f030043
			public const int item_trait = 2130903107;
			
			// aapt resource value: 0x7f030044
			public const int item_weapon_action = 2130903108;
			
			// aapt resource value: 0x7f030045
			public const int MainView = 2130903109;
			
			// aapt resource value: 0x7f030046
			public const int MonsterDatabaseView = 2130903110;
			
			// aapt resource value: 0x7f030047
			public const int MonsterFromOtherAdventureView = 2130903111;
			
			// aapt resource value: 0x7f030048
			public const int MonsterMaintenanceView = 2130903112;
			
			// aapt resource value: 0x7f030049
			public const int MonstersView = 2130903113;
			
			// aapt resource value: 0x7f03004a
			public const int NoteDetailsView = 2130903114;
			
			// aapt resource value: 0x7f03004b
			public const int NoteMaintenanceView = 2130903115;
			
			// aapt resource value: 0x7f03004c
			public const int NotesView = 2130903116;
			
			// aapt resource value: 0x7f03004d
			public const int OptionsView = 2130903117;
			
			// aapt resource value: 0x7f03004e
			public const int PlayerFromOtherAdventureView = 2130903118;
			
			// aapt resource value: 0x7f03004f
			public const int PlayerMaintenanceView = 2130903119;
			
			// aapt resource value: 0x7f030050
			public const int PlayersView = 2130903120;
			
			// aapt resource value: 0x7f030051
			public const int SetPlayerInitiativeView = 2130903121;
			
			// aapt resource value: 0x7f030052
			public const int SplashScreen = 2130903122;
			
			// aapt resource value: 0x7f030060
			public const int TabsView = 2130903136;
			
			// aapt resource value: 0x7f030053
			public const int ToolsView = 2130903123;
			
			// aapt resource value: 0x7f030054
			public const int TrackablesListView = 2130903124;
			
			// aapt resource value: 0x7f030055
			public const int TrackablesMaintenanceView = 2130903125;
			
			// aapt resource value: 0x7f030056
			public const int TraitMaintenanceView = 2130903126;
			
			// aapt resource value: 0x7f030057
			public const int TraitsListView = 2130903127;
		}
		
		public class String
		{
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
			
			// aapt resource value: 0x7f040001
			public const int ApplicationName = 2130968577;
			
			// aapt resource value: 0x7f040000
			public const int Hello = 2130968576;
			
			// aapt resource value: 0x7f040002
			public const int library_name = 2130968578;
		}
		
		public class Style
		{
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
			
			// aapt resource value: 0x7f060004
			public const int intercept_suggestion_background = 2131099652;
			
			// aapt resource value: 0x7f060001
			public const int intercept_suggestion_commentstyle = 2131099649;
			
			// aapt resource value: 0x7f060002
			public const int intercept_suggestion_donebuttonstyle = 2131099650;
			
			// aapt resource value: 0x7f060000
			public const int intercept_suggestion_headerstyle = 2131099648;
			
			// aapt resource value: 0x7f060003
			public const int intercept_suggestion_idstyle = 2131099651;
			
			// aapt resource value: 0x7f060005
			public const int Theme_Splash = 2131099653;
		}
		
		public class Styleable
		{
			
			static Styleable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable()
			{
			}
			
			public static int[] MvxBinding = new int[] {
				2130771968,
				2130771969};
			
			// aapt resource value: 0
			public const int MvxBinding_MvxBind = 0;
			
			// aapt resource value: 1
			public const int MvxBinding_MvxLang = 1;
			
			public static int[] MvxControl = new int[] {
				2130771970};
			
			// aapt resource value: 0
			public const int MvxControl_MvxTemplate = 0;
			
			public static int[] MvxExpandableListView = new int[] {
				2130771973};
			
			// aapt resource value: 0
			public const int MvxExpandableListView_MvxGroupItemTemplate = 0;
			
			public static int[] MvxImageView = new int[] {
				2130771974};
			
			// aapt resource value: 0
			public const int MvxImageView_MvxSource = 0;
			
			public static int[] MvxListView = new int[] {
				2130771971,
				2130771972};
			
			// aapt resource value: 1
			public const int MvxListView_MvxDropDownItemTemplate = 1;
			
			// aapt resource value: 0
			public const int MvxListView_MvxItemTemplate = 0;
		}
	}
}
#pragma warning restore 1591
