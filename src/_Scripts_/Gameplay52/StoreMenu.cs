/*
 * Builds the in-game store as a column of purchase rows, one for each product in
 * InGamePurchasingInterface.Products, stacked down from the HUD's StorePositionY. Each row is a
 * button plus three labels for the name, a separator and the cost. All of them are created with
 * Render off and are drawn only from DrawGUI while the first row reports enabled. Clicking a row
 * starts a purchase and closes the store at once; the result later travels back through
 * StoreMenuTransactionResult to the owning UpgradesHUD.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreMenu
{
    /// <summary>
    /// One store row tied to a product ID; Enabled and Destroy act on the button and all three
    /// labels together.
    /// </summary>
    private class PurchaseButton
    {
        public PurchaseButton(StoreMenu storeMenu, float yPosition, InGameProduct product, AudioClip clickedSound,
            float clickedSoundVolume)
        {
            // Steam builds use the ChineseRocksSmall skin for all three labels; other run modes
            // use SmallSkin.
            var styleToUse = LevelBase.RunMode == RunMode.Steam? UISkins.ChineseRocksSmall : UISkins.SmallSkin;

            m_storeMenu = storeMenu;
            m_productIdentifier = product.ID;

            m_button = new UIButton(0, yPosition, 68, ManagedTextureID.shopBG, m_storeMenu.UIManager)
                       {
                           Origin = OriginType.TopRight,
                           ClickedSound = clickedSound,
                           ClickedSoundVolume = clickedSoundVolume,
                           Enabled = true,
                           Render = false
                       };
            m_button.SetSize(StoreButtonWidth, 51);
            m_button.OnClicked += OnProductClicked;

            //precompute to avoid option dependent texture sizes factoring into it
            float x = m_storeMenu.UIManager.UIWidth + 12 - Mathf.RoundToInt(m_button.Width);
            
            // The labels are laid out left to right from x. With a 1024-wide UI and a 300-wide
            // button, x = 1024+12-300 = 736, so the name, separator and cost labels start at 736,
            // 886 and 916.
            m_textLeft = new UILabel(x, yPosition, 67, 150, Mathf.RoundToInt(m_button.Height),
                m_storeMenu.UIManager)
                         {
                             Origin = OriginType.TopLeft,
                             Text = product.Name,
                             TextAnchor = TextAnchor.MiddleLeft,
                             TextRect = new Rect(0, 0, 150, m_button.Height),
                             TextSkin = styleToUse,
                             TextColour = Color.white,
                             TextBorder = false,
                             Enabled = true,
                             Render = false
                         };
            x += m_textLeft.Width;

            m_textMiddle = new UILabel(x, yPosition, 67, 30, Mathf.RoundToInt(m_button.Height),
                m_storeMenu.UIManager)
                           {
                               Origin = OriginType.TopLeft,
                               Text = "---",
                               TextAnchor = TextAnchor.MiddleCenter,
                               TextRect = new Rect(0, 0, 40, m_button.Height),
                               TextSkin = styleToUse,
                               TextColour = Color.white,
                               TextBorder = false,
                               Enabled = true,
                               Render = false
                           };
            x += m_textMiddle.Width;
            m_textRight = new UILabel(x, yPosition, 67, 100, Mathf.RoundToInt(m_button.Height),
                m_storeMenu.UIManager)
                          {
                              Origin = OriginType.TopLeft,
                              Text = product.Cost,
                              TextAnchor = TextAnchor.MiddleRight,
                              TextRect = new Rect(5, 0, 90, m_button.Height),
                              TextSkin = styleToUse,
                              TextColour = Color.white,
                              TextBorder = false,
                              Enabled = true,
                              Render = false
                          };
        }

        public bool Enabled
        {
            get { return m_button.Enabled; }
            // The chained assignment gives the button and all three labels the same value; the
            // getter reads the button alone.
            set { m_button.Enabled = m_textLeft.Enabled = m_textMiddle.Enabled = m_textRight.Enabled = value; }
        }

        public void Destroy()
        {
            m_button.Destroy();
            m_textLeft.Destroy();
            m_textMiddle.Destroy();
            m_textRight.Destroy();
        }

        /// <summary>
        /// Every element was created with Render off, so rows are drawn only here. The button is
        /// drawn first so the label text lands on top of it.
        /// </summary>
        public void DrawGUI()
        {
            if (Enabled)
            {
                if (m_button != null)
                {
                    m_button.DrawNow();
                }
                if (m_textLeft != null)
                {
                    m_textLeft.DrawText();
                }
                if (m_textMiddle != null)
                {
                    m_textMiddle.DrawText();
                }
                if (m_textRight != null)
                {
                    m_textRight.DrawText();
                }
            }
        }

        private void OnProductClicked(UIElement element, Vector2 position)
        {
            // The store closes right after the purchase request; the result arrives later through
            // PurchaseButtonTransactionResult.
            InGamePurchasingInterface.BuyProduct(m_productIdentifier, PurchaseButtonTransactionResult);
            m_storeMenu.Close();
        }

        private void PurchaseButtonTransactionResult(TransactionResult result, string description)
        {
            m_storeMenu.StoreMenuTransactionResult(result, description);
        }

        public float Height
        {
            get { return m_button.Height; }
        }

        private bool m_enabled;
        private readonly string m_productIdentifier;
        private readonly StoreMenu m_storeMenu;
        private readonly UIButton m_button;
        private readonly UILabel m_textLeft;
        private readonly UILabel m_textMiddle;
        private readonly UILabel m_textRight;
    }

    private const int StoreButtonX = 0;
    private const int StoreButtonWidth = 300;


    private void StoreMenuTransactionResult(TransactionResult result, string additionalInfo)
    {
        // Passes StoreMenuDialogAccept, so accepting the result dialog restores the HUD's upgrade
        // screen text.
        m_upgradesHUD.TransactionResultReport(result, StoreMenuDialogAccept, additionalInfo);
    }

    private void Close()
    {
        m_upgradesHUD.CloseStoreMenu();
    }

    private void StoreMenuDialogAccept()
    {
        m_upgradesHUD.ShowUpgradeScreenText();
    }

    public StoreMenu(UpgradesHUD upgradesHUD, AudioClip clickedSound, float clickedSoundVolume)
    {
        m_upgradesHUD = upgradesHUD;

        // Rows stack downward: each row starts at the previous y plus that row's button height,
        // for example 51 units apart after SetSize.
        var yPosition = m_upgradesHUD.StorePositionY();

        // A null product list leaves the store with no rows, so Enabled reads false and DrawGUI
        // draws nothing.
        if (InGamePurchasingInterface.Products != null)
        {
            foreach (var product in InGamePurchasingInterface.Products)
            {
                var purchaseButton = new PurchaseButton(this, yPosition, product, clickedSound,
                    clickedSoundVolume);
                yPosition += purchaseButton.Height;
                m_purchaseButtons.Add(purchaseButton);
            }
        }
    }

    public bool Enabled
    {
        get
        {
            // Reports the first row's state; with no rows, the store counts as disabled.
            return m_purchaseButtons.Count > 0 ? m_purchaseButtons[0].Enabled : false;
        }
        set
        {
            foreach (var button in m_purchaseButtons)
            {
                button.Enabled = value;
            }

            // Every set, on or off, also asks the HUD to show its upgrade screen text.
            m_upgradesHUD.ShowUpgradeScreenText();
        }
    }

    public void Destroy()
    {
        foreach (var button in m_purchaseButtons)
        {
            button.Destroy();
        }

        m_purchaseButtons.Clear();
    }

    private UIManager UIManager { get { return m_upgradesHUD.UIManager; } }

    public void DrawGUI()
    {
        if (Enabled && null != m_purchaseButtons)
        {
            foreach (var button in m_purchaseButtons)
            {
                button.DrawGUI();
            }
        }
    }

    /// <summary>
    /// Constant values: X is 0 and Width is the 300-unit row width.
    /// </summary>
    public float X { get { return StoreButtonX; } }
    public float Width { get { return StoreButtonWidth; } }

    private readonly UpgradesHUD m_upgradesHUD;
    private readonly List<PurchaseButton> m_purchaseButtons = new List<PurchaseButton>();
}
