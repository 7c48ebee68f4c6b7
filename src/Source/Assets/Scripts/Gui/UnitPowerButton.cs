/*
 * A slot button that shows either a unit or a power, with two cost labels, up to three star labels
 * and a cross overlay as child labels. MakeUnitButton or MakePowerButton fill the slot, Clear
 * empties it, and UpdateFractionComplete advances build progress each tick. SaveState and
 * LoadState write and read the slot as one line of text between start and end markers. The child
 * labels are created once in the constructor and repositioned in UpdateSpritePositions. Their
 * enabled state follows the Enabled setter, StarCount and ShowCross.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UnitPowerButton : UIButton
{
	
	private const ManagedTextureID CrossTexture = ManagedTextureID.unit_disband_cross;
	private const int CostWidth = 38;
	private const int CostHeight = 32;
	/// <summary>
	/// Read from Level.TheLevel when the button is constructed, so a level must exist by then; both
	/// Make methods reset it.
	/// </summary>
	public float AddedAt = Level.TheLevel.GameTime;
	/// <summary>
	/// Offsets relative to the button's X and Y, used by UpdateSpritePositions; they are not
	/// constant because SetNewSize scales them.
	/// </summary>
	private float CostXOffset = 94f;
	private float Cost1YOffset = 36f;
	private float Cost2YOffset = -5f;
	private ButtonShadow m_shadow;
	private bool m_selected;
	private readonly List<UILabel> m_starLabels = new List<UILabel>();
	private readonly UILabel m_crossLabel;
	private readonly UILabel m_primaryCostLabel;
	private readonly UILabel m_secondaryCostLabel;
	private bool m_allowTooltip;
	private int m_starCount;
	private bool m_starsInLeftCorner;
	private bool m_showCross;

	
	public UnitPowerButton(float x, float y, float depth, ManagedTextureID backgroundTextureName, UIManager manager, bool allowTooltip, uint uiGroupMask, Side side)
	    : base(x, y, depth, backgroundTextureName, manager, side == Side.Right)
	{
		// Clear only sets properties and touches no label, so it can run before the labels below
		// are built.
		this.Clear();
	    m_primaryCostLabel = new UILabel(x + CostXOffset, y + Cost1YOffset, depth - 1f, CostWidth, CostHeight, manager, side == Side.Right);
	    m_primaryCostLabel.TextSkin = UISkins.SmallSkin;
		m_primaryCostLabel.TextAnchor = TextAnchor.MiddleCenter;
		m_primaryCostLabel.TextColour = Level.DefaultTextColour;
		m_primaryCostLabel.UIGroupMask = uiGroupMask;
        m_primaryCostLabel.Origin = (side == Side.Left) ? OriginType.Left : OriginType.Right;

        m_secondaryCostLabel = new UILabel(x + CostXOffset, y + Cost2YOffset, depth - 1f, CostWidth, CostHeight, manager, side == Side.Right);
        m_secondaryCostLabel.TextSkin = UISkins.SmallSkin;
        m_secondaryCostLabel.TextAnchor = TextAnchor.MiddleCenter;
        m_secondaryCostLabel.TextColour = Level.DefaultTextColour;
        m_secondaryCostLabel.UIGroupMask = uiGroupMask;
        m_secondaryCostLabel.Origin = (side == Side.Left) ? OriginType.Left : OriginType.Right;

        // Three star labels are always created; StarCount decides how many of them are enabled.
        for (int i = 0; i < 3; i++)
		{
            UILabel item = new UILabel(x, y, depth - 1f, ManagedTextureID.eliteStarMini, manager, side == Side.Right);
            item.Origin = (side == Side.Left) ? OriginType.Left : OriginType.Right;
            item.UIGroupMask = uiGroupMask;
            m_starLabels.Add(item);
        }

        // Placed at the origin and then moved right away by UpdateCrossLabelPosition; it ignores
        // input so clicks on it reach the button.
        m_crossLabel = new UILabel(0, 0, depth - 3, ManagedTextureID.unit_disband_cross, manager);
        m_crossLabel.UIGroupMask = uiGroupMask;
        m_crossLabel.HandlesInputEvents = false;
        UpdateCrossLabelPosition();

		m_allowTooltip = allowTooltip;
		this.SetUIGroupMask(uiGroupMask);
		this.InputEventsFallThrough = true;
	}

    public UnitPowerButton(float x, float y, float depth, ManagedTextureID backgroundTextureName, UIManager manager, bool allowTooltip, uint uiGroupMask, ButtonShadow buttonShadow, Side side)
        : this(x, y, depth, backgroundTextureName, manager, allowTooltip, uiGroupMask, side)
    {
	    // buttonShadow must be non-null, as the Shadow setter calls SetState on it without a
	    // check.
	    this.Shadow = buttonShadow;
        OnProgressComplete = Level.TheLevel.PlayButtonProgressCompleteSound;
	}
    
    public float AutoBuildProductionTime { get; private set; }
	
	public BuildingUnit BuildContributor { get; set; }
	
	public bool AllowTooltip
	{
		get
		{
			return this.m_allowTooltip;
		}
	}

	public bool AutoBuild { get; private set; }
	
	/// <summary>
	/// Pushes the state to every child label. Star i is enabled only while i &lt; StarCount, so a
	/// count of 2 enables stars 0 and 1 and leaves the third off; the cross also needs ShowCross.
	/// </summary>
	public override bool Enabled
	{
		set
		{
			base.Enabled = value;
			this.m_primaryCostLabel.Enabled = value;
			this.m_secondaryCostLabel.Enabled = value;
			for (int i = 0; i < this.m_starLabels.Count; i++)
			{
				this.m_starLabels[i].Enabled = (value && this.m_starCount > i);
			}
			if (this.Shadow != null)
			{
				this.Shadow.SetState(value, this.Selected);
			}
			if (this.m_crossLabel != null)
			{
				this.m_crossLabel.Enabled = (value && this.ShowCross);
			}
		}
	}
	
	/// <summary>
	/// True after Clear, since neither a unit nor a power is set.
	/// </summary>
	public bool Empty
	{
		get
		{
			return this.UnitType == UnitType.None && this.PowerType == PowerType.None;
		}
	}

    public bool Frozen { get; set; }
	
	/// <summary>
	/// Cost text is rebuilt on every draw, so a change to UnitBuildCost shows up without any
	/// explicit refresh.
	/// </summary>
	public override void DrawText()
	{
		this.UpdateText();
		base.DrawText();
	}
	
	/// <summary>
	/// Only battle units are placeable. The cross and progress background appear when the build is
	/// unfinished, the cross only in single-player: fractionComplete 0.4 offline shows both.
	/// Setting ShowCross does not enable the cross label; that happens on the next Enabled
	/// assignment.
	/// </summary>
	public void MakeUnitButton(UnitType unitType, UnitCost unitCost, bool showCosts, float fractionComplete, float healthAmount = 1.0f, bool allowTooltip = true, bool autoBuild = false, float autoBuildProductionTime = -1f)
	{
		this.UnitType = unitType;
		this.UnitBuildCost = unitCost;
		this.PowerType = PowerType.None;
		this.ShowCosts = showCosts;
		this.Placeable = Unit.IsBattleUnit(unitType);
		this.FractionComplete = fractionComplete;
		this.SavedHealthAmount = healthAmount;
		this.AddedAt = Level.TheLevel.GameTime;
		this.m_allowTooltip = allowTooltip;
		this.AutoBuild = autoBuild;
		this.AutoBuildProductionTime = autoBuildProductionTime;
		this.HandlesInputEvents = true;
		this.InputEventsFallThrough = true;
        this.ShowCross = !Level.TheLevel.Multiplayer && (fractionComplete < 1f);
        this.ShowProgressBackground = fractionComplete < 1f;
		this.UpdateText();
		this.RefreshProgressIndicator();
	}

	/// <summary>
	/// A power has zero cost and ShowCosts false, so UpdateText blanks both cost labels; it is
	/// always placeable, and SavedHealthAmount keeps its earlier value.
	/// </summary>
	public void MakePowerButton(PowerType powerType, float fractionComplete, bool allowTooltip = true, bool autoBuild = false, float autoBuildProductionTime = -1f)
	{
		this.UnitType = UnitType.None;
		this.UnitBuildCost = UnitCost.Zero;
		this.PowerType = powerType;
		this.ShowCosts = false;
		this.Placeable = true;
		this.FractionComplete = fractionComplete;
		this.AddedAt = Level.TheLevel.GameTime;
		this.m_allowTooltip = allowTooltip;
		this.AutoBuild = autoBuild;
		this.AutoBuildProductionTime = autoBuildProductionTime;
		this.HandlesInputEvents = true;
		this.InputEventsFallThrough = true;
        this.ShowCross = !Level.TheLevel.Multiplayer && (fractionComplete < 1f);
        this.ShowProgressBackground = fractionComplete < 1f;
		this.UpdateText();
		this.RefreshProgressIndicator();
	}
	
	/// <summary>
	/// Adds deltaTime divided by the production time, with that time shortened by
	/// constructionReinforceTime percent. With time 10, reinforcement 20 and deltaTime 0.5, the
	/// divisor is 10 - 2 = 8 and the progress is 0.0625. Battle units with SlowProd use the tuning
	/// time instead when allowSlowProdSkill is set.
	/// </summary>
	public void UpdateFractionComplete(float deltaTime, float normalProductionTime, bool allowSlowProdSkill)
	{
	    bool hasSlowProd = Unit.IsBattleUnit(this.UnitType) && BattleUnit.HasSkill(this.UnitType, SkillType.SlowProd);
	    float productionTime = (hasSlowProd && allowSlowProdSkill)
	        ? Level.SkillTuningParameters.SlowProdUnitProductionTime
	        : normalProductionTime;

        float constructionReinforceTime = 0f;
	    if (Unit.IsBuildingUnit(this.UnitType))
	    {
	        constructionReinforceTime = LevelBase.UnitUpgradeValue(UnitType.HQ, UpgradesCatalog.UpgradeType.ConstructionTimeEnhancement);
	    }
	    else
	    {
            UnitType unitWithRec = UnitType.None;
	        UpgradesCatalog.UpgradeType recruitmentType = Level.TheLevel.RecruitmentTimeEnhancementFromUpgrades(this.UnitType, ref unitWithRec, ref constructionReinforceTime);
            // At a 100 percent recruitment reduction the upgrade is removed from unitWithRec, but
            // the local value stays 100 for this call.
            if ((recruitmentType != UpgradesCatalog.UpgradeType.None) && (constructionReinforceTime == 100))
	            LevelBase.UnitUpgradeRemove(unitWithRec, recruitmentType, -1);
	    }

        // At 100 percent the divisor is zero; a positive deltaTime then gives float infinity,
        // which the clamp below turns into an instant finish.
        float progress = deltaTime / (productionTime - (productionTime / 100f * constructionReinforceTime));  
        this.FractionComplete += progress;
		if (this.FractionComplete > 1f)
		{
			this.FractionComplete = 1f;
		}
		// The sound plays on every call that leaves the fraction at 1, including calls made after
		// the build has finished.
		if (this.FractionComplete == 1f)
		{
            Level.TheLevel.PlayUISound(Level.SoundTuningValues2D.UnitBuildCompleted, Level.SoundTuningValues2D.UnitBuildCompletedVolume);
        }
	}
	
	/// <summary>
	/// FractionComplete 1 means no progress is shown. ShowCross, SavedHealthAmount,
	/// InputEventsFallThrough and the label texts are left unchanged.
	/// </summary>
	public void Clear()
	{
		this.UnitType = UnitType.None;
		this.UnitBuildCost = UnitCost.Zero;
		this.PowerType = PowerType.None;
		this.ShowCosts = false;
		this.Placeable = false;
		this.FractionComplete = 1f;
		this.m_allowTooltip = false;
		this.AutoBuild = false;
		this.HandlesInputEvents = false;
	    this.AutoBuildProductionTime = -1f;
	}

	/// <summary>
	/// Writes a start marker, then for a filled slot one line: kind, type, fraction, both cost
	/// types and amounts, ShowCosts, health, AutoBuild and AutoBuildProductionTime. An end marker
	/// and the base state follow. An empty slot writes only the two markers.
	/// </summary>
	public override void SaveState(StreamWriter writer)
	{
	    writer.WriteLine("unitpowerbutton start");
	    bool done = true;
		if (this.UnitType != UnitType.None)
		{
		    writer.Write("unit " + this.UnitType);
		    done = false;
		}
		else if (this.PowerType != PowerType.None)
		{   writer.Write("power " + this.PowerType);
		    done = false;
		}

        if(!done)
            writer.WriteLine(" " + this.FractionComplete + " " + this.UnitBuildCost.ResourceType1 + " " + this.UnitBuildCost.ResourceAmount1 + " " + this.UnitBuildCost.ResourceType2 + " " + this.UnitBuildCost.ResourceAmount2
                + " " + this.ShowCosts + " " + this.SavedHealthAmount + " " + this.AutoBuild + " " + this.AutoBuildProductionTime);

		writer.WriteLine("unitpowerbutton end");
		base.SaveState(writer);
	}

	/// <summary>
	/// The first ReadLine consumes the start marker. The loop then parses records until a line
	/// whose first word is neither "unit" nor "power", which is the end marker. Powers read words 9
	/// and 10 because SaveState writes the same columns for both kinds.
	/// </summary>
	public override void LoadState(TextReader reader)
	{
	    string line = reader.ReadLine();
	    bool done = false;
	    while (!done)
	    {
	        string[] words = reader.ReadWords(' ');
	        switch (words[0])
	        {
	            case "unit":
	                {
                        UnitType unit = (UnitType)Enum.Parse(typeof(UnitType), words[1]);
                        float fraction = float.Parse(words[2]);
                        UnitCost cost = new UnitCost { ResourceType1 = (ResourceType)Enum.Parse(typeof(ResourceType), words[3]), ResourceAmount1 = int.Parse(words[4]),
                                                       ResourceType2 = (ResourceType)Enum.Parse(typeof(ResourceType), words[5]), ResourceAmount2 = int.Parse(words[6]) };
                        this.MakeUnitButton(unit, cost, bool.Parse(words[7]), fraction, float.Parse(words[8]), true, bool.Parse(words[9]), float.Parse(words[10]));
                        break;
	                }
	            case "power":
	                {
                        PowerType power = (PowerType)Enum.Parse(typeof(PowerType), words[1]);
                        float fraction = float.Parse(words[2]);
                        this.MakePowerButton(power, fraction, true, bool.Parse(words[9]), float.Parse(words[10]));
                        break;
	                }
	            default:
	                done = true;
	                break;
	        }
        }

        base.LoadState(reader);
		
	}
	
	/// <summary>
	/// A power sells for nothing, a building returns its full build cost, and battle units defer to
	/// BattleUnit.GetSaleValue.
	/// </summary>
	public UnitCost UnitSaleValue
	{
		get
		{
            if (this.PowerType != PowerType.None)
                return UnitCost.Zero;

            if (Unit.IsBuildingUnit(UnitType))
                return UnitBuildCost;

		    return BattleUnit.GetSaleValue(UnitType, UnitBuildCost);
		}
	}
	
	public bool Placeable { get; set; }

    public float SavedHealthAmount { get; private set; }
	

    /// <summary>
    /// Scales the cost offsets and each cost label's distance from the button's origin before the
    /// base resizes. With a factor of 2, CostXOffset 94 becomes 188.
    /// </summary>
    public override void SetNewSize(float oldSizeFactor)
    {
        CostXOffset *= oldSizeFactor;
        Cost1YOffset *= oldSizeFactor;
        Cost2YOffset *= oldSizeFactor;

        m_primaryCostLabel.SetNewSize(oldSizeFactor);
        m_primaryCostLabel.X = X + oldSizeFactor * (m_primaryCostLabel.X - X);
        m_primaryCostLabel.Y = Y + oldSizeFactor * (m_primaryCostLabel.Y - Y);

        m_secondaryCostLabel.SetNewSize(oldSizeFactor);
        m_secondaryCostLabel.X = X + oldSizeFactor * (m_secondaryCostLabel.X - X);
        m_secondaryCostLabel.Y = Y + oldSizeFactor * (m_secondaryCostLabel.Y - Y);

        base.SetNewSize(oldSizeFactor);
    }

	public UnitType UnitType { get; private set; }
	
	public UnitCost UnitBuildCost { get; set; }
	
	public PowerType PowerType { get; private set; }
	
	/// <summary>
	/// Setting this repositions the stars at once.
	/// </summary>
	public bool StarInLeftCorner
	{
		set
		{
			this.m_starsInLeftCorner = value;
			this.UpdateStarLabelPosition();
		}
	}

	/// <summary>
	/// Sizes each star as a multiple of its texture's size, so 0.5 halves it; positions are not
	/// recomputed here.
	/// </summary>
	public float StarScale
	{
		set
		{
			foreach (UILabel label in this.m_starLabels)
			{
                label.SetSize(value * this.m_uiManager.GetTextureWidth(label.BackgroundTextureID), value * this.m_uiManager.GetTextureHeight(label.BackgroundTextureID));
			}
		}
	}
	
	/// <summary>
	/// The setter re-evaluates every star against the button's current Enabled state.
	/// </summary>
	public int StarCount
	{
		get
		{
			return this.m_starCount;
		}
		set
		{
			this.m_starCount = value;
			for (int i = 0; i < this.m_starLabels.Count; i++)
			{
                this.m_starLabels[i].Enabled = (this.Enabled && this.m_starCount > i);
			}
		}
	}

	public ButtonShadow Shadow
	{
		private get
		{
			return this.m_shadow;
		}
		set
		{
			this.m_shadow = value;
			this.m_shadow.SetState(this.Enabled, this.Selected);
		}
	}

	public bool Selected
	{
		private get
		{
			return this.m_selected;
		}
		set
		{
			this.m_selected = value;
			if (this.Shadow != null)
			{
				this.Shadow.SetState(this.Enabled, value);
			}
		}
	}

	public bool ShowCosts { get; private set; }

	/// <summary>
	/// An amount is shown only with ShowCosts on, a nonzero amount and a resource type other than
	/// None; otherwise the text is null. A cost of 50 of one type and 0 of None shows "50" on top
	/// and leaves the lower label blank.
	/// </summary>
	void UpdateText()
	{
		if ((this.ShowCosts) && ((this.UnitBuildCost.ResourceAmount1 != 0) && (this.UnitBuildCost.ResourceType1 != ResourceType.None)))
		{
		    this.m_primaryCostLabel.Text = this.UnitBuildCost.ResourceAmount1.ToString();
		}
		else
		{
		    this.m_primaryCostLabel.Text = null;
		}
		if ((this.ShowCosts) && ((this.UnitBuildCost.ResourceAmount2 != 0) && (this.UnitBuildCost.ResourceType2 != ResourceType.None)))
		{
			this.m_secondaryCostLabel.Text = this.UnitBuildCost.ResourceAmount2.ToString();
		}
		else
		{
			this.m_secondaryCostLabel.Text = null;
		}
	}
	
	/// <summary>
	/// The null checks cover any call made before the constructor body assigns the labels; the star
	/// list exists from its initializer but is empty then.
	/// </summary>
	protected override void UpdateSpritePositions()
	{
		base.UpdateSpritePositions();
		if (this.m_primaryCostLabel != null)
		{
		    this.m_primaryCostLabel.Position = new Vector2(this.X + this.CostXOffset, this.Y + this.Cost1YOffset);
        }
		if (this.m_secondaryCostLabel != null)
		{
		    this.m_secondaryCostLabel.Position = new Vector2(this.X + this.CostXOffset, this.Y + this.Cost2YOffset);
		}
		this.UpdateStarLabelPosition();
		this.UpdateCrossLabelPosition();
	}

	/// <summary>
	/// Stars start at the left edge or at the right edge minus one star width, and each next star
	/// is placed 0.85 of a width further on, leftward when rotated. With width 120 and a star width
	/// of 20, the offsets are 100, 117 and 134, or 100, 83 and 66 when rotated.
	/// </summary>
	private void UpdateStarLabelPosition()
	{
		if (this.m_starLabels.Count > 0)
		{
			float xOffset = this.m_starsInLeftCorner ? 0f : this.Width - this.m_starLabels[0].Width;
			foreach (UILabel label in this.m_starLabels)
			{
				label.Position = new Vector2(this.X + xOffset, this.Y);
				xOffset += 0.85f * (label.Rotated ? (-label.Width) : label.Width);
			}
		}
	}

    /// <summary>
    /// Puts the cross 5 units inside the bottom-right corner, rounded to whole pixels: X 0, Width
    /// 120 and a cross width of 20 give 95.
    /// </summary>
    private void UpdateCrossLabelPosition()
    {
		if (this.m_crossLabel != null)
		{
		    this.m_crossLabel.Position = new Vector2(Mathf.RoundToInt(X + Width - (this.m_crossLabel.Width + 5)), Mathf.RoundToInt(Y + Height - (this.m_crossLabel.Height + 5)));
		}
    }

    public bool ShowCross { get; set; }
}
