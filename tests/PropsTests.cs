/*
 * These tests cover level props and sharing: a gate button opening its gate, linked teleports with
 * a cooldown, small helper components, tiles, and sharing a promo image. Levels are built in
 * Host.PlayLevel's callback, the hero is moved by MoveTo or by setting its position, and time
 * advances through EngineHost.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Level props and sharing.
public class PropsTests
{
    /// <summary>
    /// Moves the hero 3 units off the pad along −z for one frame, then back onto it, so the pad
    /// sees a fresh entry on each call.
    /// </summary>
    static void StepOffAndOn(HeroTank hero, Vector3 pad)
    {
        hero.transform.position = pad + new Vector3(0, 0, -3);
        EngineHost.RunFrames(1);
        hero.transform.position = pad;
        EngineHost.RunFrames(1);
    }

    [Fact]
    public void GateButtonOpensItsGatesAndTeleportMovesTheHeroToItsLinkWithACooldown()
    {
        Host.Reset();
        Gate gate = null;
        Teleport a = null, b = null;
        HeroTank hero = Host.PlayLevel(() =>
        {
            gate = Host.Go("Gate").AddComponent<Gate>();
            gate.door = Host.Go("Door", gate, at: new Vector3(3, 0, 0)).transform;
            Host.Go("ButtonForGates", at: new Vector3(-4, 0, 0)).Box<ButtonForGates>(1, true).gates = new[] { gate };
            (a, b) = Host.Teleports(new Vector3(0, 0, -3), new Vector3(-10, 0, -10));
        });
        BotTank bot = Host.Hidden("Bot").AddComponent<BotTank>();
        GameManager.instance.botTank = bot;
        // A bot tank is registered in the game manager so that CanTeleport can be checked against
        // teleport a.
        hero.CalculateAngleTower((Vector2)Host.OnScreen(hero.transform.position) + new Vector2(0, 200), true);
        EngineHost.RunSeconds(1);
        // One second after the level starts, the door linked to the button is expected at local x
        // 0.03.
        Assert.Equal(0.03f, gate.door.localPosition.x, 3);

        hero.MoveTo(new Vector2(-1, 0));
        EngineHost.RunSeconds(0.5f);
        hero.MoveTo(Vector2.zero);
        EngineHost.RunFrames(1);
        // The short move left ends with the hero carried to teleport b at (−10, −10), and both
        // particle effects playing.
        Assert.Equal(-10f, hero.transform.position.x, 3);
        Assert.InRange(hero.transform.position.z, -11f, -9.5f);
        Assert.True(a.particleIn.isPlaying && b.particleOut.isPlaying);
        Assert.True(bot.CanTeleport(a.transform.position));

        // Stepping onto b straight after arriving is refused by the cooldown. After one second the
        // same step sends the hero to a at exactly (0, 0, −3).
        StepOffAndOn(hero, b.transform.position);
        Assert.Equal(-10f, hero.transform.position.x, 3);
        EngineHost.RunSeconds(1);
        StepOffAndOn(hero, b.transform.position);
        Assert.Equal(new Vector3(0, 0, -3), hero.transform.position);

        // An entry refused during the cooldown (the second; the first may be the arrival's) leaves the link working.
        StepOffAndOn(hero, a.transform.position);
        StepOffAndOn(hero, a.transform.position);
        Assert.Equal(new Vector3(0, 0, -3), hero.transform.position);
        EngineHost.RunSeconds(1);
        StepOffAndOn(hero, b.transform.position);
        Assert.Equal(new Vector3(0, 0, -3), hero.transform.position);
    }

    [Fact]
    public void DecorationsTilesAndScalersDoTheirPart()
    {
        Host.Reset();
        // The frame rate is cleared to −1 so that FPSManager setting it to 60 can be seen.
        Application.targetFrameRate = -1;
        HeroTank hero = Host.PlayLevel();
        Transform label = Host.Go("Label", hero).AddComponent<NoRotatable>().transform;
        GameObject preload = Host.Go("Preload");
        preload.AddComponent<PreloadAndDestroy>();
        Host.Go("FPS").AddComponent<FPSManager>();
        TileElement tiles = Host.Go("Tiles").AddComponent<TileElement>();
        tiles.tile = Host.Asset("Tile");
        tiles.shadow = Host.Asset("Shadow");
        Host.Go("Old", tiles);
        var material = new Material();
        GameObject ground = Host.Go("Ground");
        ground.AddComponent<MeshRenderer>().sharedMaterial = material;
        ground.AddComponent<TilingScaler>().mtrl = material;

        hero.MoveTo(new Vector2(1, 0));
        EngineHost.RunSeconds(1.9f);
        Assert.Equal(90f, hero.transform.eulerAngles.y, 1);
        // The hero turns to yaw 90 while the NoRotatable child stays near 0. Its angle is wrapped
        // into −180..180 before the comparison.
        Assert.Equal(0f, Mathf.Repeat(label.eulerAngles.y + 180f, 360f) - 180f, 1);
        Assert.True(preload);
        EngineHost.RunSeconds(0.2f);
        // The preload object still exists at 1.9 seconds and is gone 0.2 seconds later.
        Assert.False(preload);
        Assert.Equal(60, Application.targetFrameRate);
        // TilingScaler must leave the renderer on the same shared material instance.
        Assert.Same(material, ground.GetComponent<MeshRenderer>().sharedMaterial);

        // Both refresh methods replace the old child with one tile clone and one shadow clone, the
        // shadow placed at (0.43, −1.49, 0.09).
        foreach (Action refresh in new Action[] { tiles.RefreshView, tiles.RefreshWithIndex })
        {
            refresh();
            Assert.Equal(new[] { "Tile(Clone)", "Shadow(Clone)" }, tiles.transform.Cast<Transform>().Select(t => t.name));
            Assert.Equal(new Vector3(0.43f, -1.49f, 0.09f), tiles.transform.GetChild(1).localPosition);
        }
    }

    [Fact]
    public void ShareWritesThePromoImageAndSendsAShareIntent()
    {
        Host.Reset();
        Debug.lines.Clear();
        string path = Application.persistentDataPath + "/MyImage.png";
        Host.Go("Share").AddComponent<Share>().Send();
        // Send writes nothing at once. After one frame the saved image matches the promo resource
        // byte for byte, and the Android share intent calls appear in the log.
        Assert.False(File.Exists(path));
        EngineHost.RunFrames(1);

        Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "Promo_1024x500.png")), File.ReadAllBytes(path));
        Assert.Contains("Call android.content.Intent.setAction(ACTION_SEND)", Debug.lines);
        Assert.Contains("Call android.content.Intent.setType(image/*)", Debug.lines);
        Assert.Contains(Debug.lines, l => l.StartsWith("Call android.content.Intent.putExtra(EXTRA_STREAM, "));
        Assert.Contains(Debug.lines, l => l.StartsWith("Call com.unity3d.player.UnityPlayer.currentActivity.startActivity("));
    }
}
