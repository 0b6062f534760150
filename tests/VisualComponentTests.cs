/*
 * Drives single visual components frame by frame and checks their effect on the object they are
 * on: scale pulses, colour fades, panel slides, lerps and glints, light and texture animation, and
 * camera letterboxing. Most tests build a bare object with Node and advance time with
 * Engine.RunSeconds or Engine.Frame. They then read transform, colour, light or camera values
 * back. The screen-size test restores 1920 by 1080 in finally.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Each visual component does its effect on the object it is on, driven by the frames.</summary>
public class VisualComponentTests : GameTest
{
    /// <summary>
    /// Builds an object named Node with no parent and the given components through SceneParts.Node.
    /// </summary>
    private static GameObject Node(params System.Type[] components)
    {
        return SceneParts.Node("Node", null, components);
    }

    [Fact]
    public void ScalerPulseGrowsToItsMaxThenBack()
    {
        GameObject node = new GameObject("Node");
        node.transform.localScale = new Vector3(2f, 2f, 2f);
        Scaler scaler = node.AddComponent<Scaler>();
        scaler.MaxScale = 1.5f;
        scaler.PulseDuration = 1f;
        // Scale 2 is set before the Scaler is added, and the object is switched off and on so the
        // component is activated on it. The scale must still read 2 afterwards.
        node.SetActive(false);
        node.SetActive(true);
        Assert.Equal(2f, scaler.transform.localScale.x);

        scaler.Pulse();
        Engine.RunSeconds(0.5f);
        // MaxScale 1.5 times the base 2 gives 3 halfway through the 1 s pulse, and the scale is
        // back to 2 after 1.1 s in all.
        Assert.Equal(3f, scaler.transform.localScale.x, 2);
        Engine.RunSeconds(0.6f);
        Assert.Equal(2f, scaler.transform.localScale.x, 3);
    }

    [Fact]
    public void FaderFadesItsGraphicsOut()
    {
        GameObject node = Node(typeof(Image), typeof(Fader));
        node.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);

        Engine.RunSeconds(0.6f);
        // Fading out over 0.5 s must take the image's alpha to 0 by 0.6 s.
        Assert.Equal(0f, node.GetComponent<Image>().color.a);

        // Stopped mid-pulse, the colour stays white.
        node.GetComponent<Fader>().PulseColor(0.5f, Color.white, Color.red, 1);
        Engine.RunSeconds(0.3f);
        node.GetComponent<Fader>().StopColorLerp();
        Engine.RunSeconds(0.2f);
        Assert.True(node.GetComponent<Image>().color == Color.white);
    }

    [Fact]
    public void SlidingPanelSlidesOffThenDeactivates()
    {
        // The panel test has an object named GUI Camera with a Camera in the scene.
        new GameObject("GUI Camera", typeof(Camera));
        SlidingPanel panel = Node(typeof(SlidingPanel)).GetComponent<SlidingPanel>();
        panel.StartOpen = true;
        // StartOpen is set before the first frame is run.
        Engine.Frame();

        panel.SetOpen(false);
        Engine.RunSeconds(0.15f);
        // At 0.15 s the panel is part way along, between 1 and 1009 on x; by 0.45 s it rests at
        // 1010 and its object is inactive.
        Assert.InRange(panel.transform.position.x, 1f, 1009f);
        Engine.RunSeconds(0.3f);
        Assert.Equal(1010f, panel.transform.position.x, 2);
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void LerperAndGlintMoveToTheirEnd()
    {
        Lerper lerper = Node(typeof(Lerper)).GetComponent<Lerper>();
        Lerper easeIn = Node(typeof(Lerper)).GetComponent<Lerper>();
        GlintScript glint = Node(typeof(Image), typeof(Lerper), typeof(GlintScript)).GetComponent<GlintScript>();
        Image glintImage = glint.GetComponent<Image>();
        Assert.False(glintImage.enabled);

        // Both lerpers get the same arguments in different styles, and both must reach (0, 4, 0)
        // by 1.1 s.
        lerper.Begin(Lerper.LerpStyle.EaseOut, Vector3.up, Vector3.zero, 4f);
        easeIn.Begin(Lerper.LerpStyle.EaseIn, Vector3.up, Vector3.zero, 4f);
        // The glint, hidden until Begin, starts at -10 and ends at 5 (-10 plus 15).
        glint.Begin(-10f, 15f);
        Engine.RunSeconds(0.5f);
        // Halfway, the ease-in lerper lies strictly between its ends.
        Assert.InRange(easeIn.transform.position.y, 0.1f, 2f);
        Assert.True(glintImage.enabled);
        Assert.InRange(glint.transform.position.x, -9.9f, 4.9f);
        Engine.RunSeconds(0.6f);
        Assert.True(lerper.transform.position == new Vector3(0f, 4f, 0f) && easeIn.transform.position == lerper.transform.position);
        Assert.Equal(5f, glint.transform.position.x, 3);
    }

    [Fact]
    public void LanternEyeAndBackgroundAnimateEachFrame()
    {
        StartMenu();
        Light lantern = Node(typeof(Light), typeof(LanternScript)).GetComponent<Light>();
        Transform eye = Node(typeof(EyeScript)).transform;
        GameObject node = Node(typeof(SpriteRenderer));
        // Surface is a MeshRenderer child of the sprite object; its material offset is what
        // AnimatedTexture is checked against.
        Material surface = SceneParts.Node("Surface", node.transform, typeof(MeshRenderer)).GetComponent<Renderer>().material;
        AnimatedTexture pattern = node.AddComponent<AnimatedTexture>();
        Vector2 offset = surface.mainTextureOffset;

        Engine.RunSeconds(1.3f);
        float peak = lantern.intensity;
        // After 1.3 s the lantern has reached at least 2.5, the eye has dropped below its start,
        // and the offset has moved left and up.
        Assert.True(peak >= 2.5f);
        Assert.True(eye.position.y < -0.001f);
        Assert.True(surface.mainTextureOffset.x < offset.x && surface.mainTextureOffset.y > offset.y);
        // After ToggleOn the offset stays fixed for the next second, while the lantern dims to at
        // least 0.5 below its peak.
        pattern.ToggleOn();
        offset = surface.mainTextureOffset;
        Engine.RunSeconds(1f);
        Assert.InRange(lantern.intensity, 1f, peak - 0.5f);
        Assert.True(surface.mainTextureOffset == offset);
        // The eye bobs about where it started.
        Engine.RunSeconds(3f);
        Assert.InRange(eye.position.y, -0.035f, 0f);
    }

    [Fact]
    public void ForceCameraAspectRatioLetterboxesA4By3Screen()
    {
        UnityEngine.Screen.width = 1024;
        UnityEngine.Screen.height = 768;
        try
        {
            Rect rect = Node(typeof(Camera), typeof(ForceCameraAspectRatio)).GetComponent<Camera>().rect;
            // At 1024 by 768 the rect keeps the full width and 0.75 of the height, which is 1024
            // by 576, or 16:9. Bars of 0.125 are left above and below.
            Assert.Equal((0f, 0.125f, 1f, 0.75f), (rect.x, rect.y, rect.width, rect.height));
        }
        finally
        {
            UnityEngine.Screen.width = 1920;
            UnityEngine.Screen.height = 1080;
        }
    }
}
