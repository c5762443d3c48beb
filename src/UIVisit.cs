/*
 * A window that shows one SceneEntity. OnOpen takes the entity as its first parameter and
 * subscribes to the game clock and to the entity's state changes. Each refresh then rewrites the
 * title, owner or building art, dialog, level, power, state, durability bar, command menu and mine
 * production from that entity. OnClose unsubscribes and drops the target. OnInit looks up child
 * widgets by path, and most setters skip a widget that was not found. The menu scroll view builds
 * one button per command through m_onshowMenu, and FindCommondCtrlByTag lets other code locate a
 * command's button by its tag.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class UIVisit : Window
{
	private Text m_title;
	private Button m_close;
	private RectTransform m_roleImage;
	private Image m_buildingImage;
	private Text m_roleDialog;
	private Text m_roleName;

	private XScrollView m_menuRoot;

	private UINormalBG m_titleBG;

	// Info
	private RectTransform Info_Level ;
	private RectTransform Info_MaxLevel ;
	private RectTransform Info_Durable ;
	private RectTransform Info_Power ;
	private RectTransform Info_Production ;
	private RectTransform Info_ProductionRate;
	private RectTransform Info_State ;

	// mine
	private RectTransform Mine_Info ;
	private UIIcon mine_icon ;
	private Button mint_get ;


	/// <summary>
	/// set Title
	/// </summary>
	public string Title { set {
			if(m_title != null)
			{
				m_title.text = value;
			}
		}
	}

	/// <summary>
	/// set role image
	/// </summary>
	/// <value>The role_image.</value>
	public RoleModeView RoleImage
	{
		set { 
			if(m_roleImage == null)
			{
				return;
			}
			
			if(value == null)
			{
				m_roleImage.gameObject.SetActive(false);
				return;
			}
			value.AddToUI(m_roleImage);
			
			m_roleImage.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// set singe building image
	/// </summary>
	/// <value>The Building image.</value>
	public Sprite BuildingImage {
		set { 
			if(m_buildingImage == null)
			{
				return;
			}
			
			if(value == null)
			{
				m_buildingImage.gameObject.SetActive(false);
				return;
			}
			m_buildingImage.sprite = value;
			
			m_buildingImage.gameObject.SetActive(true);
		}
	}
	

	/// <summary>
	/// set Name
	/// </summary>
	public string RoleName {
		set { 
			if(m_roleName != null)
			{
				m_roleName.text = value;
			}
		}
	}

	/// <summary>
	/// set Dialog.
	/// </summary>
	/// <value>The Dialog.</value>
	public string Dialog {
		set { 
			if(m_roleDialog != null )
			{
				m_roleDialog.text = value;
			}
		}
	}

	/// <summary>
	/// Level, MaxLevel, Power and State each write into the "Value" text child of their own info
	/// row.
	/// </summary>
	private long Level {
		set { 
			if(Info_Level != null )
			{
				Text child = UnityEx.GetChild<Text>(Info_Level , "Value");
				if( child != null )
				{
					child.text = value.ToString();
				}
			}
		}
	}

	private long MaxLevel {
		set { 
			if(Info_MaxLevel != null )
			{
				Text child = UnityEx.GetChild<Text>(Info_MaxLevel , "Value");
				if( child != null )
				{
					child.text = value.ToString();
				}
			}
		}
	}

	/// <summary>
	/// A max of 0 hides the row and the title fill. Otherwise the colour follows the ratio: 12/100
	/// = 0.12 is red, 50/100 is yellow and 90/100 is green.
	/// </summary>
	private void SetDurable(int cur ,int max) {
		if(max == 0)
		{
			if(Info_Durable != null )
			{
				Info_Durable.gameObject.SetActive(false);
			}
			m_titleBG.showFillBg(false);
		}
		else
		{
			if(Info_Durable != null )
			{
				Text child = UnityEx.GetChild<Text>(Info_Durable , "Value");
				if( child != null )
				{
					child.text = string.Format("{0}/{1}", cur , max);
				}
				Info_Durable.gameObject.SetActive(true);
			}
			m_titleBG.showFillBg(true);
			
			float d = cur / (float)max;
			// A ratio at or below 0 keeps the previous fill colour while the fill amount drops to
			// 0.
			if(d <= 0.0f)
			{
			}
			else if (d <= 0.15)
			{
				m_titleBG.setFillColor(Color.red);
			}
			else if (d <= 0.8)
			{
				m_titleBG.setFillColor(Color.yellow);
			}
			else
			{
				m_titleBG.setFillColor(Color.green);
			}
			// Clamping keeps durability above the maximum, e.g. 130/100, at a full bar.
			m_titleBG.setFillAmount( Mathf.Clamp01(d) );
		}
	}
	
	private int Power { set { 
			if(Info_Power != null )
			{
				Text child = UnityEx.GetChild<Text>(Info_Power , "Value");
				if( child != null )
				{
					child.text = value.ToString();
				}
			}
		} }

	private GoodsItem Production { set {
			if(Info_Production != null )
			{
				
				if(value == null)
				{
					Info_Production.gameObject.SetActive(false);
				}
				else
				{
					Info_Production.gameObject.SetActive(true);
					Text child = UnityEx.GetChild<Text>(Info_Production , "Value");
					if( child != null )
					{
						child.text = value.Name;
					}
				}
			}	
		} }

	private void m_setProductionRate(double count, long rate) {
		if(Info_ProductionRate != null )
		{
			// A count or rate at or below zero hides the row; OnRefresh passes -1, -1 to hide it
			// on non-mines.
			if(count <= 0 || rate <= 0)
			{
				Info_ProductionRate.gameObject.SetActive(false);
			}
			else
			{
				Info_ProductionRate.gameObject.SetActive(true);
				Text child = UnityEx.GetChild<Text>(Info_ProductionRate , "Value");
				if( child != null )
				{
					// Shows the count over the rate with a fixed unit suffix, e.g. 5 and 2 give
					// "5/2" followed by the suffix.
					child.text = string.Format("{0}/{1}时辰", count , rate);
				}
			}
		}
	}

	private string State {
		set { 
			if(Info_State != null )
			{
				Text child = UnityEx.GetChild<Text>(Info_State , "Value");
				if( child != null )
				{
					child.text = value;
				}
			}
		}
	}



	protected override bool OnInit ()
	{
		base.OnInit ();
		m_title = UnityEx.GetChild<Text>(transform , "Title/Text");
		m_close = UnityEx.GetChild<Button>(transform , "Title/Close");
		m_titleBG = UnityEx.GetChild<UINormalBG>(transform , "Title/BG");
		m_buildingImage = UnityEx.GetChild<Image>(transform , "BuildingImage/Image");
		m_roleImage = UnityEx.GetChild<RectTransform>(transform , "Role/Image");
		m_roleDialog = UnityEx.GetChild<Text>(transform , "Dialog/Text");
		m_roleName = UnityEx.GetChild<Text>(transform , "Role/Name");
		m_menuRoot = UnityEx.GetChild<XScrollView>(transform , "Actions/List");
		if(m_menuRoot != null)
		{
			// Menu buttons are filled in through this callback as the scroll view shows items, not
			// when commands are added.
			m_menuRoot.OnShow = m_onshowMenu;
		}


		Info_Level = UnityEx.GetChild<RectTransform>(transform , "Info/Level");
		Info_MaxLevel = UnityEx.GetChild<RectTransform>(transform , "Info/MaxLevel");
		Info_Durable = UnityEx.GetChild<RectTransform>(transform , "Info/Durable");
		Info_Power = UnityEx.GetChild<RectTransform>(transform , "Info/Power");
		Info_Production = UnityEx.GetChild<RectTransform>(transform , "Info/Production");
		Info_ProductionRate = UnityEx.GetChild<RectTransform>(transform , "Info/ProductionRate");
		Info_State = UnityEx.GetChild<RectTransform>(transform , "Info/State");

		Mine_Info = UnityEx.GetChild<RectTransform>( transform , "MineProduction" );
		if(Mine_Info != null)
		{
			mine_icon = UnityEx.GetChild<UIIcon>( Mine_Info , "Icon" );
			if(mine_icon != null)
			{
				mine_icon.Init();
			}
			mint_get = UnityEx.GetChild<Button>( Mine_Info , "Get" );
			if(mint_get != null)
			{
				mint_get.onClick.AddListener( ()=>{
					// Target is read at click time, so the button acts on whatever entity the
					// window shows at that moment.
					Mine mine = Target.entity as Mine;

					if(mine != null)
					{
						
						var scene = SceneMgr.Instance.Current as XueYuScene;
						if(scene == null)
							return;
						var world = scene.CurWorld.World;
						if(world == null)
							return;

						// The reward window opens only when the world returns a reward.
						var reward = world.GetMineProduction(mine, null);
						
						if(reward != null)
						{
							WindowsRoot.Open<UIReward>(new RewardItem[]{ reward});
						}
					}
				} );
			}
		}

		m_close.onClick.AddListener (()=>{
			Close();
		});

		// m_target is still null here, so this call does nothing.
		OnShow(false);
		
		return true;
	}

	
	void m_onshowMenu(XScrollItem item)
	{
		CommandCell cmd = item.Data as CommandCell;
		RectTransform cur = item.UI;
		Button btn = cur.GetComponent<Button>();
		Text text = UnityEx.GetChild<Text>(cur , "Text");
		
		text.text = cmd.Desc;
		
		// Clearing first stops a rebound item from also running the command it showed before.
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(()=>{
			cmd.Execute();
		});
		
		cur.gameObject.SetActive(true);
	}
	
	protected void AddMenu(CommandCell cmd)
	{
		// Commands without a description are skipped and never get a button.
		if(cmd == null || string.IsNullOrEmpty(cmd.Desc))
			return;
		
		m_menuRoot.Add(cmd);
	}


	private void loadMenu()
	{
		// Cleared before the null check, so a missing target leaves an empty menu.
		m_menuRoot.Clear();

		if(m_target == null)
			return;

		CommandCell[] cmds = m_target.getMenu() ;
		if(cmds == null)
			return;
		
		for(int i = 0 ; i < cmds.Length; ++i)
		{
			AddMenu( cmds[i] );
		}
	}

	private SceneEntity m_target;
	public SceneEntity Target { get { return m_target; } }

	protected override void OnRefresh ()
	{
		if(m_target == null)
			return;

		Title = m_target.Name;

		// Whether an owner exists picks the layout: building sprite alone, or owner name with role
		// model.
		if(m_target.Owner == null)
		{
			BuildingImage = m_target.Mode.sprite ;
			RoleName = null;
			RoleImage = null;
			
		}
		else
		{
			BuildingImage = null;
			RoleName = m_target.OwnerName;
			RoleImage = m_target.Owner.Mode;
		}

		Dialog = m_target.Dialog ;

		Level = m_target.Level ;
		MaxLevel = m_target.MaxLevel ;
		Power = m_target.Power ;
		State = m_target.StateName ;

		SetDurable(m_target.Durable , m_target.MaxDurable);

		
		loadMenu();


		// The mine section is shown only for mines, and its get button only while production has
		// accumulated.
		if(Target.Type == EntityType.Mine)
		{
			Mine_Info.gameObject.SetActive(true);
			Mine mine = Target.entity as Mine;


			if(mine != null)
			{
				if(mine_icon != null)
				{
					mine_icon.Set(  mine.Production , mine.ProductionCount   );
				}

				if(mint_get != null)
				{
					mint_get.gameObject.SetActive(mine.ProductionCount > 0);
				}

				Production = mine.Production ;
				m_setProductionRate(mine.ProductionOnceCount , mine.ProductionRate);
			}
			else
			{
				// An entity typed as Mine that is not a Mine object gets the same hidden section
				// as a non-mine.
				Mine_Info.gameObject.SetActive(false);

				Production = null;
				m_setProductionRate(-1 , -1);
			}

		}
		else
		{
			Mine_Info.gameObject.SetActive(false);

			Production = null;
			m_setProductionRate(-1 , -1);
		}
	}

	private void clockRefresh(WorldTime wt)
	{
		Refresh();
	}

	/// <summary>
	/// Handlers are added or removed in pairs, and the early return means this must run while
	/// m_target is set.
	/// </summary>
	protected void OnShow(bool show)
	{
		if(m_target == null)
			return;

		if(show)
		{
			Game.OnClock += clockRefresh;
			m_target.OnStateChange += Refresh ;
		}
		else
		{
			Game.OnClock -= clockRefresh;
			m_target.OnStateChange -= Refresh;
		}
	}

	protected override bool OnOpen (object[] param)
	{	
		if(m_menuRoot != null)
		{
			m_menuRoot.transform.RemoveChilds(1);
		}

		// A first parameter that is not a SceneEntity leaves m_target null, so OnShow and
		// OnRefresh return early.
		m_target = GetParamAt(param , 0) as SceneEntity;
		OnShow(true);
		return true;
	}

	/// <summary>
	/// Unsubscribing before clearing the target matters, because OnShow needs m_target to remove
	/// its handler.
	/// </summary>
	protected override void OnClose ()
	{
		OnShow(false);
		
		m_target = null;
	}

	/// <summary>
	/// Returns the first command matching the tag if its item is visible. With bAutoShow it scrolls
	/// to a hidden match and returns its UI; otherwise it keeps searching later items.
	/// </summary>
	public Transform FindCommondCtrlByTag(string tag , bool bAutoShow = false)
	{
		XScrollItem[] allItem = m_menuRoot.GetAllItems() ;
		if(allItem == null || allItem.Length == 0)
			return null;

		for(int i = 0 ; i < allItem.Length; ++i)
		{
			XScrollItem item = allItem[i];
			
			CommandCell cmd = item.Data as CommandCell;
			if(cmd != null)
			{
				if( cmd.Tag == tag)
				{
					if(item.Visbale && item.UI != null)
					{
						return item.UI;
					}

					if(bAutoShow)
					{
						m_menuRoot.ShowIndex(item.Index);
						return item.UI;
					}
				}
			}
			
		}

		return null;
	}
}
