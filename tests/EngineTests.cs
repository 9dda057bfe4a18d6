/*
 * Engine-level tests that drive the game through GameTest and EngineHost.Step, one frame at a
 * time. They check layout against the camera, per-second rotations, the fortune wheel's spin, and
 * particle and scene-load lifetimes. They also cover the static helpers in GameBehaviour,
 * ObjectPool and PlayerPrefsX, UI hit-testing, tweens and the Facebook popups.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

public class EngineTests : GameTest
{
    /// <summary>
    /// Maps a screen pixel to the world through the main camera; the z of 0 keeps the camera's own
    /// z.
    /// </summary>
    static Vector3 At(float x, float y) => Camera.main.ScreenToWorldPoint(new Vector3(x, y, 0));

    [Fact]
    public void EachEdgeSitsOnItsScreenEdge()
    {
        // Each edge object must sit at the midpoint of its side of the screen.
        float w = Screen.width, h = Screen.height;
        Assert.Equal(At(0, h / 2), Find("LeftEdge").transform.position);
        Assert.Equal(At(w, h / 2), Find("RightEdge").transform.position);
        Assert.Equal(At(w / 2, 0), Find("BottomEdge").transform.position);
        Assert.Equal(At(w / 2, h), Find("TopEdge").transform.position);
    }

    [Fact]
    public void CharacterTurns100SawTurns20DegreesPerSecond()
    {
        Transform model = Find("Model").transform, saw = Find("Saw").transform;
        float y = model.localEulerAngles.y, z = saw.localEulerAngles.z;
        // Half a second at 100 and 20 degrees per second gives 50 and 10 degrees, checked to two
        // decimals.
        Run(0.5f);
        Assert.Equal(y + 50, model.localEulerAngles.y, 2);
        Assert.Equal(z + 10, saw.localEulerAngles.z, 2);
    }

    [Fact]
    public void WheelSpinsAfterItsInvokeEasesToAStopNeverTurningBack()
    {
        Load(Navigation.LEVEL.FORTUNE_WHEEL);
        Transform wheel = Find("Wheel").transform;
        // turns[i] is how far the wheel turned in step i. Adding 360 before the modulo makes a
        // decreasing z a positive number of degrees.
        var turns = new float[900];
        for (int i = 0; i < 900; i++)
        {
            float z = wheel.eulerAngles.z;
            EngineHost.Step();
            turns[i] = (z - wheel.eulerAngles.z + 360) % 360;
        }
        // The wheel waits at least one step before spinning. Its fastest step lies between 20 and
        // 25 degrees, and at some point after it starts it stops.
        Assert.True(turns[0] == 0 && turns.Max() is > 20 and < 25 && turns.SkipWhile(t => t == 0).Contains(0));
        for (int i = 1; i < 900; i++)
            Assert.True(turns[i] == 0 ? turns[i - 1] < 0.5f : turns[i] <= turns[i - 1] + 1e-3 || turns[i - 1] == 0);
    }

    [Fact]
    public void SawdustGoesInactiveOnceItsParticlesStop()
    {
        GameObject dust = Find("Sawdust");
        Assert.True(dust.activeSelf);
        dust.GetComponent<ParticleSystem>().Stop();
        // One frame after its particles stop, the object is inactive.
        EngineHost.Step();
        Assert.False(dust.activeSelf);
    }

    [Fact]
    public void FpsHandlerSetsTheTargetFrameRate() => Assert.Equal(60, Application.targetFrameRate);

    [Fact]
    public void MusicIsKeptAcrossALoadAndTheNewCopyDestroyed()
    {
        GameObject music = Find("Music");
        // The gameplay scene brings its own Music object; the one kept across the load must be the
        // original.
        Load(Navigation.LEVEL.GAMEPLAY);
        Assert.Same(music, Object.FindObjectsOfType<DontDestroy>().Single().gameObject);
    }

    [Fact]
    public void SingletonInstanceFindsTheScenesObjectOrNull()
    {
        Assert.Same(Find("Manage").GetComponent<Manage>(), Singleton<Manage>.Instance);
        // There is no wheel in this scene, so the lookup gives null; after the load it finds the
        // new scene's objects.
        Assert.Null(Singleton<RotateFortuneWheel>.Instance);
        Load(Navigation.LEVEL.FORTUNE_WHEEL);
        Assert.Same(Find("Manage").GetComponent<Manage>(), Singleton<Manage>.Instance);
        Assert.Same(Find("Wheel").GetComponent<RotateFortuneWheel>(), Singleton<RotateFortuneWheel>.Instance);
    }

    [Fact]
    public void PlayerPrefsXKeepsBoolsAndDefaultsForMissingKeys()
    {
        PlayerPrefsX.SetBool("on", true);
        PlayerPrefsX.SetBool("off", false);
        // Stored values win over the default; a missing key gives the default, which is false when
        // omitted.
        Assert.Equal(new[] { true, false, true, false },
            new[] { PlayerPrefsX.GetBool("on"), PlayerPrefsX.GetBool("off", true), PlayerPrefsX.GetBool("none", true), PlayerPrefsX.GetBool("none") });
    }

    [Fact]
    public void PoolPreloadsReusesInactiveByNameRandomObjectByAnyName()
    {
        Transform pool = Find("Pool").transform;
        GameObject coin = new GameObject("Coin"), gem = new GameObject("Gem");
        var list = new List<GameObject>();
        // Two inactive copies, named Coin rather than as clones, are placed under the pool.
        ObjectPool.PreloadObjects(2, coin, pool, list);
        Assert.All(list, o => Assert.True(!o.activeSelf && o.name == "Coin" && o.transform.parent == pool));
        list[0].SetActive(true);
        // list[0] is active, so the inactive list[1] is reused; with no inactive Gem, a new Gem is
        // appended.
        Assert.Same(list[1], ObjectPool.Get.Object(coin, pool, list));
        ObjectPool.Get.Object(gem, pool, list);
        Assert.Equal(new[] { "Coin", "Coin", "Gem" }, list.Select(o => o.name));
        // The random pick takes an inactive object of any name, so it gets the only one, list[1].
        // Once all are active, a new object is appended as list[3].
        Assert.Same(list[1], ObjectPool.Get.RandomObject(gem, pool, list));
        list.ForEach(o => o.SetActive(true));
        Assert.True(ObjectPool.Get.RandomObject(gem, pool, list) == list[3]);
    }

    [Fact]
    public void ChildrenByTagAreTheTaggedDirectChildren()
    {
        GameObject edges = Find("Edges");
        Scenes.Go("Untagged", edges);
        Assert.Equal(new[] { "LeftEdge", "RightEdge", "BottomEdge", "TopEdge" },
            GameBehaviour.FindGameObjectsWithTagInChild(edges, "Edge").Select(g => g.name));
    }

    [Fact]
    public void UniqueRandomNumbersNeverRepeatOffsetFormGivesEvens()
    {
        var list = new List<int>();
        // Five draws from 5 give 0 to 4 once each, appended to the list in the order drawn.
        var picks = Enumerable.Range(0, 5).Select(_ => GameBehaviour.UniqueRandomNumber(5, list)).ToList();
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, picks.OrderBy(n => n));
        Assert.Equal(picks, list);
        var evens = new List<int>();
        // The three-argument form over 4 draws gives the even numbers 0 to 6.
        Assert.Equal(new[] { 0, 2, 4, 6 }, Enumerable.Range(0, 4).Select(_ => GameBehaviour.UniqueRandomNumber(4, 9, evens)).OrderBy(n => n));
    }

    [Fact]
    public void LookAtTurnsUpToTheTargetAlphaModeMakesTransparent()
    {
        Vector3 from = Vector3.one;
        // From (1,1) the target (3,1) lies straight right, so up is turned to right; (1,-2) lies
        // straight down.
        Assert.Equal(Vector3.right, GameBehaviour.LookAt(from, new Vector3(3, 1)) * Vector3.up);
        Assert.Equal(-Vector3.up, GameBehaviour.LookAt(from, new Vector3(1, -2)) * Vector3.up);
        var m = new Material(Shader.Find("Standard"));
        // Alpha test is switched on first so the check shows the mode change turns it off.
        m.EnableKeyword("_ALPHATEST_ON");
        GameBehaviour.SetAlphaRendererMode(m);
        Assert.True(m.IsKeywordEnabled("_ALPHABLEND_ON") && !m.IsKeywordEnabled("_ALPHATEST_ON"));
        Assert.Equal((int)BlendMode.OneMinusSrcAlpha, m.GetInt("_DstBlend"));
        // 3000 is Unity's Transparent render queue.
        Assert.Equal(3000, m.renderQueue);
    }

    [Fact]
    public void PointerIsOverTheOpenPopupOnlyInsideAGraphic()
    {
        Notification.Instance.OpenPopUp("Title", "Text", Notification.TYPE.SUCCESS);
        // The second of running lets the popup open before it is hit-tested.
        Run(1f);
        var panel = (RectTransform)Find("NotificationCanvas/Panel").transform;
        var canvas = panel.parent.GetComponent<Canvas>();
        Assert.True(GameBehaviour.IsPointerOverUIObject(canvas, panel.position));
        // The panel's centre is inside it. The centre plus the whole sizeDelta lies beyond its
        // corner, since the rectangle only reaches half its size from the centre.
        Assert.False(GameBehaviour.IsPointerOverUIObject(canvas, (Vector2)panel.position + panel.sizeDelta));
    }

    [Fact]
    public void MoveAndFadesReachTheirEndsAndCallBack()
    {
        var bg = Find("Background").GetComponent<SpriteRenderer>();
        var image = new GameObject("Fader").AddComponent<Image>();
        var mono = Notification.Instance;
        bg.FadeColor(mono, 0.5f, Color.white, Color.black);
        // A 0.6-second run outlasts the 0.5-second fade, so the final colour is reached.
        Run(0.6f);
        Assert.Equal(Color.black, bg.color);
        int calls = 0;
        bg.transform.Move(mono, 0.5f, Vector3.zero, Vector3.up, () => calls++);
        bg.FadeAlpha(mono, 0.5f, 1, 0, () => calls++);
        image.FadeAlpha(mono, 0.5f, 1, 0.25f, () => calls++);
        Run(0.6f);
        // Each of the three tweens calls back once; the image's alpha ends at 0.25 and the sprite
        // fades fully to clear.
        Assert.Equal((Vector3.up, Color.clear, new Color(1, 1, 1, 0.25f), 3), (bg.transform.localPosition, bg.color, image.color, calls));
    }

    [Fact]
    public void FightPopupShowsBothRows()
    {
        Click("Connect");
        // Connecting and waiting a second fills the friend list with rows.
        Run(1f);
        DataFB[] rows = Find("FBCanvas/FriendList/Rows").GetComponentsInChildren<DataFB>();
        FightPopup fight = FBActionHandler.Instance.transform.Find("FightPopup").GetComponent<FightPopup>();
        fight.SetData(rows[0], rows[1]);
        // SetData copies each row's name, score and picture to the first and second rank slots.
        Assert.Equal(new[] { rows[0].userName.text, rows[0].score, rows[1].userName.text, rows[1].score },
            new[] { fight.rank1Name.text, fight.rank1Score.text, fight.rank2Name.text, fight.rank2Score.text });
        Assert.Equal(new[] { rows[0].userPic.sprite, rows[1].userPic.sprite }, new[] { fight.rank1Icon.sprite, fight.rank2Icon.sprite });
        Assert.NotNull(fight.rank2Icon.sprite);
    }

    [Fact]
    public void GiftPopupDeletesItself()
    {
        Click("Connect");
        // The four-second run lets the gift popup appear before its close button is clicked.
        Run(4f);
        GiftPopup popup = Find("CloseGift").transform.parent.GetComponent<GiftPopup>();
        Click("CloseGift");
        EngineHost.Step();
        // One Step is needed before the popup counts as destroyed. The test compares with ==
        // rather than Assert.Null, since the C# reference itself is not cleared.
        Assert.True(popup == null);
    }
}
