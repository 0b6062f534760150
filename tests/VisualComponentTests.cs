using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 20: each visual component does its effect on the object it is on, driven by the frames.</summary>
public class VisualComponentTests : GameTest
{
    private static GameObject Node(params System.Type[] components)
    {
        return SceneParts.Node("Node", null, components);
    }

    [Fact]
    public void ScalerPulseGrowsToItsMaxThenBack()
    {
        Scaler scaler = Node(typeof(Scaler)).GetComponent<Scaler>();
        scaler.MaxScale = 1.5f;
        scaler.PulseDuration = 1f;

        scaler.Pulse();
        Engine.RunSeconds(0.5f);
        Assert.Equal(1.5f, scaler.transform.localScale.x, 2);
        Engine.RunSeconds(0.6f);
        Assert.Equal(1f, scaler.transform.localScale.x, 3);
    }

    [Fact]
    public void FaderFadesItsGraphicsOut()
    {
        GameObject node = Node(typeof(Image), typeof(Fader));
        Coroutine fade = node.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);

        Assert.NotNull(fade);
        Engine.RunSeconds(0.6f);
        Assert.Equal(0f, node.GetComponent<Image>().color.a);
    }
}
