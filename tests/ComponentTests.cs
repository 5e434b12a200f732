// CMenuEditor, LanguageSelection, UIButtonActivate, BMenuIconLoading/BPersistent, TBufferCircular.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ComponentTests
{
    /// <summary>
    /// Asset names checked by ReferencesAt; each name is loaded under both paths, e.g. "Core" gives
    /// "Atlases/Reference/Menu/UICore" and "Atlases/HD/Menu/Core/UICore".
    /// </summary>
    private static readonly string[] ATLASES = { "Core", "Alpha" };
    private static readonly string[] FONTS = { "CarlitoBold", "CarlitoRegular", "FromWhereYouAre" };

    // Whether every reference atlas and font of the menus hands on to the one of that resolution.
    private static bool ReferencesAt(string a_resolution)
    {
        // Each reference's replacement is compared with == against the asset loaded from the
        // resolution folder; All stops at the first name that does not match.
        bool atlases = ATLASES.All(name => Resources.Load<UIAtlas>("Atlases/Reference/Menu/UI" + name).replacement
            == Resources.Load<UIAtlas>("Atlases/" + a_resolution + "/Menu/" + name + "/UI" + name));
        bool fonts = FONTS.All(name => Resources.Load<UIFont>("Fonts/Reference/Menu/UI" + name).replacement
            == Resources.Load<UIFont>("Fonts/" + a_resolution + "/Menu/" + name + "/UI" + name));
        return atlases && fonts;
    }

    // An object under the UI camera, where the player's taps and screen look.
    private static GameObject UiAdd(Session a_session, string a_name)
    {
        GameObject item = new GameObject(a_name);
        // The parent of the menu object named Main is used, so the new object sits beside the
        // menus and the tests can address it by its bare name, as in "tap Show" or "ui Panel".
        item.transform.parent = a_session.Player.UiFind("Main").parent;
        return item;
    }

    // The start points the reference atlases and fonts at the screen's art; the menus and a game come up.
    [Theory]
    [InlineData(480, 800, "HD")]
    [InlineData(720, 1280, "UD")]
    public void MenuEditorPointsReferencesAtScreenResolution(int a_width, int a_height, string a_resolution)
    {
        // The screen size picks the art: 480 by 800 must give HD and 720 by 1280 UD, checked after
        // the start and again once a game is on screen.
        using (Session session = new Session(1, null, a_width, a_height))
        {
            session.Run("wait 9");
            Assert.True(session.Shows("Main/Top/Buttons/Play"));
            Assert.True(ReferencesAt(a_resolution));

            // With the tutorial marked done, Play opens the play menu and then a game rather than
            // the tutorial pages.
            CApplication.TutorialComplete();
            session.Run("tap Main/Top/Buttons/Play", "wait 1", "tap Play/Button Play", "wait 3");
            // 49 block sprites is the full grid; ReferencesAt runs again to show that starting a
            // game left the art pointing where it was.
            Assert.Equal(49, session.Screen("sprite CBlock").Count);
            Assert.True(ReferencesAt(a_resolution));
            Assert.DoesNotContain("error:", session.Output());
        }
    }

    // The editor's own pass (ExecuteInEditMode) works on the HD art; the singleton takes one instance.
    [Fact]
    public void MenuEditorComponentLoadsHdOnce()
    {
        using (Session session = new Session(1, null, 720, 1280))
        {
            session.Run("wait 1");
            Assert.True(ReferencesAt("UD"));
            // Adding the component by hand runs its pass at once, which points the references at
            // HD even though the screen is UD.
            CMenuEditor editor = new GameObject("CMenuEditor").AddComponent<CMenuEditor>();
            Assert.True(ReferencesAt("HD"));
            Assert.Same(editor, CMenuEditor.Get());

            // Only output written after this point is searched, so messages from the start do not
            // count.
            int before = session.Output().Length;
            new GameObject("CMenuEditor").AddComponent<CMenuEditor>();
            Assert.Contains("error: Singleton CMenuEditor already instantiated", session.Output().Substring(before));
            Assert.Same(editor, CMenuEditor.Get());
        }
    }

    /// <summary>
    /// The object is inactive while the languages are assigned, so the component wakes only on
    /// SetActive(true), with its list already set.
    /// </summary>
    private static Localization LocalizationAdd(params TextAsset[] a_languages)
    {
        GameObject item = new GameObject("Localization");
        item.SetActive(false);
        Localization localization = item.AddComponent<Localization>();
        localization.languages = a_languages;
        item.SetActive(true);
        return localization;
    }

    /// <summary>
    /// The list gets placeholder items before LanguageSelection is added; the tests expect them
    /// replaced by the language names, or kept when no Localization exists.
    /// </summary>
    private static UIPopupList PopupListAdd(params string[] a_items)
    {
        GameObject item = new GameObject("Language");
        UIPopupList list = item.AddComponent<UIPopupList>();
        list.items.AddRange(a_items);
        item.AddComponent<LanguageSelection>();
        return list;
    }

    // The list shows the languages with the current one chosen; choosing another switches the language.
    [Fact]
    public void LanguageSelectionListsAndSwitchesLanguage()
    {
        using (Session session = new Session())
        {
            Localization localization = LocalizationAdd(Resources.Load<TextAsset>("Texts/English"), Resources.Load<TextAsset>("Texts/French"));
            UIPopupList list = PopupListAdd("Old");
            // A short wait lets LanguageSelection fill the list; the "Old" placeholder is gone and
            // the current language is preselected.
            session.Run("wait 0.1");
            Assert.Equal(new[] { "English", "French" }, list.items);
            Assert.Equal("English", list.value);

            // Setting value carries the choice over to the Localization, in both directions.
            list.value = "French";
            Assert.Equal("French", localization.currentLanguage);
            list.value = "English";
            Assert.Equal("English", localization.currentLanguage);
        }
    }

    // Missing language assets are left out; without a localization the list is kept and a change does nothing.
    [Fact]
    public void LanguageSelectionSkipsMissingLanguagesAndLocalization()
    {
        using (Session session = new Session())
        {
            // Made before any Localization exists, so its items stay as given and setting a value
            // changes nothing.
            UIPopupList alone = PopupListAdd("Keep");
            session.Run("wait 0.1");
            alone.value = "Keep";
            Assert.Equal(new[] { "Keep" }, alone.items);

            // The null entry stands for a missing asset: it is left out, the only remaining
            // language becomes the value, and no error is logged.
            Localization localization = LocalizationAdd(null, Resources.Load<TextAsset>("Texts/French"));
            UIPopupList list = PopupListAdd("Old");
            session.Run("wait 0.1");
            Assert.Equal(new[] { "French" }, list.items);
            Assert.Equal("French", list.value);
            Assert.DoesNotContain("error:", session.Output());
        }
    }

    // A tap on the button shows its target, or hides it when its state is off; no target, no change.
    [Fact]
    public void ButtonActivateShowsAndHidesTarget()
    {
        using (Session session = new Session())
        {
            session.Run("wait 9");
            GameObject target = UiAdd(session, "Panel");
            target.SetActive(false);
            GameObject button = UiAdd(session, "Show");
            // The collider gives the tap something to hit on the button.
            button.AddComponent<Collider>();
            UIButtonActivate activate = button.AddComponent<UIButtonActivate>();
            activate.target = target;

            // With state true a tap shows the inactive target; after state is set false the same
            // tap hides it.
            session.Run("tap Show");
            Assert.True(session.Shows("ui Panel"));
            activate.state = false;
            session.Run("tap Show");
            Assert.False(session.Shows("ui Panel"));

            // With no target, a tap with state true leaves the hidden panel hidden and logs no
            // error.
            activate.target = null;
            activate.state = true;
            session.Run("tap Show");
            Assert.False(session.Shows("ui Panel"));
            Assert.DoesNotContain("error:", session.Output());
        }
    }

    // The loading icon turns 220 degrees a second clockwise; a persistent object outlives a scene load.
    [Fact]
    public void IconLoadingTurnsAndPersistentSurvivesSceneLoad()
    {
        using (Session session = new Session())
        {
            session.Run("wait 9");
            Transform icon = new GameObject("Icon").AddComponent<BMenuIconLoading>().transform;
            GameObject kept = new GameObject("Kept");
            kept.AddComponent<BPersistent>();
            GameObject dropped = new GameObject("Dropped");

            session.Run("wait 1");
            // After a one-second wait the z angle is -220 to two decimals: the clockwise turn
            // shows as a negative angle about z.
            Assert.Equal(-220f, icon.eulerAngles.z, 2);

            // Tapping Play loads the game scene, as the game manager shows; only the object
            // carrying BPersistent is still in the scene, and the icon's transform now tests false
            // as a destroyed object.
            session.Run("tap Main/Top/Buttons/Play", "wait 1");
            Assert.NotNull(CGameManager.Get());
            List<GameObject> live = EngineHost.SceneObjects().ToList();
            Assert.Contains(kept, live);
            Assert.DoesNotContain(dropped, live);
            Assert.False(icon);
        }
    }

    // Written values read back in order, oldest first.
    [Fact]
    public void BufferCircularReadsWhatWasWritten()
    {
        TBufferCircular<int> buffer = new TBufferCircular<int>(3);
        buffer.Write(1, false);
        buffer.Write(2, false);
        // Get(1) reads the second value counted from the oldest without consuming it.
        Assert.Equal(2, buffer.Get(1));

        int value;
        Assert.True(buffer.Read(out value));
        Assert.Equal(1, value);
        Assert.True(buffer.Read(out value));
        Assert.Equal(2, value);
        // On an empty buffer Read returns false and sets the out value to the default, 0 for int.
        Assert.False(buffer.Read(out value));
        Assert.Equal(0, value);
    }

    // Full: overwriting drops the oldest, else the value is refused; offsets wrap; Get past the data and Clear.
    [Fact]
    public void BufferCircularFullWrapAndClear()
    {
        TBufferCircular<int> buffer = new TBufferCircular<int>(3);
        for (int i = 1; i <= 3; i++)
        {
            buffer.Write(i, false);
        }
        // With capacity 3 and three values held, this write with overwrite false is refused and
        // the contents stay 1, 2, 3.
        buffer.Write(4, false);
        Assert.Equal(new[] { 1, 2, 3 }, Contents(buffer));

        // Trace: 1, 2, 3 plus 4 drops 1 to give 2, 3, 4; plus 5 drops 2 to give 3, 4, 5; the count
        // stays at the capacity of 3.
        buffer.Write(4, true);
        buffer.Write(5, true);
        Assert.Equal(3, buffer.DataReadableCountGet());
        Assert.Equal(new[] { 3, 4, 5 }, Contents(buffer));
        // Offset 3 equals the count, one past the data, and gives 0.
        Assert.Equal(0, buffer.Get(3));

        int value;
        // Reading takes 3 and frees one slot, so the next write without overwrite fits.
        buffer.Read(out value);
        buffer.Write(6, false);
        Assert.Equal(new[] { 4, 5, 6 }, Contents(buffer));

        // After Clear nothing is readable, and the next write starts over with a single value.
        buffer.Clear();
        Assert.False(buffer.Read(out value));
        buffer.Write(7, false);
        Assert.Equal(new[] { 7 }, Contents(buffer));
    }

    /// <summary>
    /// Copies the readable data oldest first through Get at offsets 0 to count minus 1; nothing is
    /// consumed, so the buffer is unchanged by the call.
    /// </summary>
    private static int[] Contents(TBufferCircular<int> a_buffer)
    {
        int[] contents = new int[a_buffer.DataReadableCountGet()];
        for (int i = 0; i < contents.Length; i++)
        {
            contents[i] = a_buffer.Get(i);
        }
        return contents;
    }
}
