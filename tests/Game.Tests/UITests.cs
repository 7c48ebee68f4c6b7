using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The UI layer: elements made through the level's UIManager, clicked and dragged with the stand-in's mouse.
[Collection("Engine")]
public class UITests
{
    // A fresh machine with the player's tables, in the title menu (its language choice: a UIManager and its input).
    private static UIManager TitleMenu()
    {
        // The title menu's language choice has a UIManager taking input; 30 frames let it start.
        Play.Start(Main.MainMenuLevelName);
        Host.RunFrames(30);
        return LevelBase.TheLevelBase.UIManager;
    }

    private static void Click(float x, float y)
    {
        Play.Click(x, y, 1);
    }

    // A drag, then the frame in which the element hears of its end.
    private static void Drag(float x1, float y1, float x2, float y2)
    {
        Play.Drag(x1, y1, x2, y2);
        // The extra frame delivers the release to the element.
        Host.RunFrame();
    }

    [Fact]
    public void AButtonIsClickedWhereItIsShownAndOnlyWhileItAndItsGroupsAreEnabled()
    {
        UIManager uiManager = TitleMenu();
        int clicks = 0;
        // 64x32 (the player's atlas), 10 from the right edge and 20 from the top: pixels 950-1014 x 20-52
        UIButton button = new UIButton(10, 20, 1, ManagedTextureID.mapAccept, uiManager) { Origin = OriginType.TopRight, UIGroupMask = 64, Enabled = true };
        button.OnClicked += (element, position) => ++clicks;

        // Inside 950-1014 x 20-52. The next two clicks fall left of it and below it.
        Click(980, 36);
        Assert.Equal(1, clicks);
        Click(940, 36);
        Click(980, 60);
        Assert.Equal(1, clicks);

        // An origin at the bottom counts from the bottom edge
        button.Origin = OriginType.BottomRight;
        // From the bottom the button spans y 716-748, so 36 misses and 732 hits.
        Click(980, 36);
        Assert.Equal(1, clicks);
        Click(980, 768 - 36);
        Assert.Equal(2, clicks);

        // A hit box reaching 20 below the button takes the clicks there too
        button.UseCustomHitBox = true;
        // The box ends 20 past the bottom edge: 748 + 20 = 768, so y 758 now hits.
        button.CustomHitBox = new Rect(0, -20, button.Width, button.Height + 20);
        Click(980, 768 - 10);
        Assert.Equal(3, clicks);

        // Group 64 is the button's mask; disabling it blocks the click while the button itself is
        // enabled.
        uiManager.EnableUIGroup(64, false);
        Click(980, 768 - 36);
        Assert.Equal(3, clicks);
        uiManager.EnableUIGroup(64, true);
        button.Enabled = false;
        Click(980, 768 - 36);
        Assert.Equal(3, clicks);
        button.Enabled = true;
        Click(980, 768 - 36);
        Assert.Equal(4, clicks);

        // Pressed on the button but released elsewhere is no click
        Host.MouseMove(980, 36);
        Host.MouseDown(0);
        Host.RunFrame();
        Host.MouseMove(500, 768 - 300);
        Host.MouseUp(0);
        Host.RunFrames(2);
        Assert.Equal(4, clicks);

        // An element in front takes the click
        UILabel cover = new UILabel(0, 0, 0, 1024, 768, uiManager) { HandlesInputEvents = true, Enabled = true };
        Click(980, 768 - 36);
        Assert.Equal(4, clicks);
        cover.Destroy();
        Click(980, 768 - 36);
        Assert.Equal(5, clicks);
        Play.AssertNoException();
    }

    [Fact]
    public void ASlidersHandleFollowsTheDragAndItsBarMovesItWhereClicked()
    {
        UIManager uiManager = TitleMenu();
        float value = -1f;
        // The bar: pixels 100-500 x 100-140; the handle (64 wide) slides from 140 to 396
        Slider slider = new Slider(1, 1f, new Vector2(100, 100), OriginType.TopLeft, ManagedTextureID.sliderBase, new Vector2(400, 40),
                                   ManagedTextureID.tab, false, new Rect(), uiManager, position => value = position);
        Assert.Equal(0f, slider.NormalizedValue);

        Drag(172, 120, 300, 120);
        // The handle's middle starts at 172 (140 + 32). Dropped at 300, its left edge is 268: (268
        // − 140) / 256 = 0.5.
        Assert.Equal((300f - 32f - 140f) / 256f, value, 2);
        Drag(300, 120, 480, 120);
        // Past the track's end the value is capped at 1.
        Assert.Equal(1f, value);

        // Dragging from outside the handle does not move it; clicking the bar puts the handle's middle there
        Drag(120, 20, 480, 20);
        Assert.Equal(1f, slider.NormalizedValue);
        Click(204, 120);
        // A middle at 204 puts the left edge at 172: (172 − 140) / 256 = 0.125.
        Assert.Equal(32f / 256f, value, 2);
        Play.AssertNoException();
    }

    [Fact]
    public void ADraggedElementReportsTheDragAndIsNotClicked()
    {
        UIManager uiManager = TitleMenu();
        List<string> calls = new List<string>();
        UIDraggable entry = new UIDraggable(0, 0, 1, ManagedTextureID.entryBackground, uiManager, (element, position) => calls.Add("moved " + position.y))
        {
            Origin = OriginType.TopLeft,
            Enabled = true
        };
        entry.SetSize(400, 100);
        entry.OnClicked += (element, position) => calls.Add("clicked");
        entry.OnDragStarted += (element, position) => calls.Add("started " + position.y);
        entry.OnDragFinished += (element, position) => calls.Add("finished " + position.y);

        Drag(200, 50, 200, 90);
        // Positions count from the bottom edge (768 − y): y 50 reports 718 and y 90 reports 678.
        Assert.Equal(new[] { "started 718", "moved 706", "moved 702", "moved 698", "moved 694", "moved 690", "moved 686", "moved 682", "moved 678", "finished 678" }, calls);
        Assert.False(entry.Dragged);

        calls.Clear();
        // A 4-pixel move stays a click: no drag event is reported.
        Drag(200, 50, 204, 50);
        Assert.Equal(new[] { "clicked" }, calls);
        Play.AssertNoException();
    }

    private static string Words(string text)
    {
        // Splitting on spaces and newlines undoes the wrapping, so the drawn text compares equal
        // to the label's.
        return string.Join(" ", text.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void ALabelsTextIsDrawnInItsRectangleOverSeveralLinesWhenItIsTooWide()
    {
        UIManager uiManager = TitleMenu();
        UILabel label = new UILabel(100, 50, 1, 200, 100, uiManager) { Origin = OriginType.TopLeft, Text = "one two three four five six seven", Enabled = true };

        Host.RunFrame();

        // Exactly one label draw may carry these words.
        GUIDraw draw = Assert.Single(Host.Draws, d => d.Kind == "Label" && Words(d.Text) == label.Text);
        Assert.Contains("\n", draw.Text);
        // Within half a pixel of 100-300 x 50-150, the label's own rectangle.
        Assert.InRange(draw.Rect.x, 99.5f, 100.5f);
        Assert.InRange(draw.Rect.y, 49.5f, 50.5f);
        Assert.InRange(draw.Rect.xMax, 299.5f, 300.5f);
        Assert.InRange(draw.Rect.yMax, 149.5f, 150.5f);
        Play.AssertNoException();
    }
}
