/*
 * Builds small effect components on fresh objects and checks their effect on the scene. The wing
 * effect shows only the group keyed by a stage and scales itself, the sort setter offsets renderer
 * orders, one component destroys its object after a time, and the UV scroller moves a texture
 * offset. Checks that depend on time step frames with Engine.Step or RunUntil.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The small effect components of job 14, on objects ticked by the frame loop.
/// </summary>
public class EffectPartsTests : GameTest
{
    /// <summary>
    /// Adds one keyed group of count new objects to show.m_InfoLists and returns them, so a test
    /// can check each object's active state.
    /// </summary>
    static GameObject[] Group(SetShowObj show, int key, int count)
    {
        SetShowObj.InfoCls info = new SetShowObj.InfoCls { key = key, m_Value = new List<GameObject>() };
        for (int i = 0; i < count; i++)
        {
            info.m_Value.Add(new GameObject("fx" + key + "_" + i));
        }
        show.m_InfoLists.Add(info);
        return info.m_Value.ToArray();
    }

    [Fact]
    public void WingStageShowsItsGroupAndHidesTheOthers()
    {
        SetShowObj show = new GameObject("Wing").AddComponent<SetShowObj>();
        GameObject[] one = Group(show, 1, 1), two = Group(show, 2, 2), three = Group(show, 3, 1);

        // Stage 3 matches only the group keyed 3, so group 1 and both objects of group 2 end
        // inactive.
        show.SetWingEffectStageShow(3);

        Assert.False(one[0].activeSelf);
        Assert.All(two, go => Assert.False(go.activeSelf));
        Assert.True(three[0].activeSelf);
        show.SetScale(2);
        Assert.Equal(new Vector3(2, 2, 2), show.transform.localScale);
    }

    [Fact]
    public void SortingOrderOffsetsEachRendererFromItsFirstOrder()
    {
        GameObject root = new GameObject("Ui3d");
        GameObject child = new GameObject("Mesh");
        child.transform.parent = root.transform;
        child.AddComponent<MeshRenderer>().sortingOrder = 2;
        SetSortLayerUI sort = root.AddComponent<SetSortLayerUI>();

        // The second call gives 22, not 32: each call adds its value to the order the renderer had
        // first (2), not to its current order.
        sort.SetSortingOrder(10);
        sort.SetSortingOrder(20);

        Assert.Equal(22, child.GetComponent<MeshRenderer>().sortingOrder);
    }

    [Fact]
    public void SortingOrderSkipsANullRendererWithoutShiftingTheBases()
    {
        MeshRenderer mesh = new GameObject("Mesh").AddComponent<MeshRenderer>();
        mesh.sortingOrder = 2;
        SetSortLayerUI sort = new GameObject("Ui3d").AddComponent<SetSortLayerUI>();
        // The null at index 0 is skipped while the mesh keeps its first order of 2, so the second
        // call still yields 20 + 2.
        sort.m_Renderer = new Renderer[] { null, mesh };

        sort.SetSortingOrder(10);
        sort.SetSortingOrder(20);

        Assert.Equal(22, mesh.sortingOrder);
    }

    [Fact]
    public void DeleteTimeDestroysItsObjectAfterItsTime()
    {
        GameObject fx = new GameObject("Fx");
        fx.AddComponent<DeleteTime>().destroyTime = 1;

        Engine.Step();
        Assert.True(fx != null);
        // One step is short of the one-second destroyTime; RunUntil then steps until Unity's
        // overloaded equality reports the object destroyed, and fails after five seconds.
        RunUntil(() => fx == null);
    }

    [Fact]
    public void UvOffsetScrollsAndJumpsBackAtItsLimit()
    {
        GameObject quad = new GameObject("Quad");
        UVAnim anim = quad.AddComponent<UVAnim>();
        anim.m_MeshRenderer = quad.AddComponent<MeshRenderer>();
        anim.m_Speed = 1;
        anim.m_MaxTime = -1;
        Material material = anim.m_MeshRenderer.material;
        float least = 0;

        // The offset x falls while least follows it down; the first frame with x above least is
        // the jump back, and least then holds the lowest offset reached.
        RunUntil(() =>
        {
            float x = material.GetTextureOffset("_MainTex").x;
            bool jumped = x > least;
            least = System.Math.Min(least, x);
            return jumped;
        });
        Assert.InRange(least, -1f, -0.5f);
    }
}
