/*
 * Checks that a MapCamera taken from a freshly initialised TwMap scene controls a real Camera
 * tagged as the main camera. The tests confirm that its mask, clipping, field-of-view and depth
 * setters reach that Camera, and that resetting restores the pose set in the constructor. They
 * also check where the follow, move-to-point, roam and tween helpers leave the camera. Each test
 * starts from a new camera at (0, 5, -10). The timed cases call a helper every frame inside
 * RunUntil until the camera reaches the checked state.
 */
using RalriVik;
using TwMap;
using UnityEngine;
using Xunit;

public class CameraTests : GameTest
{
    readonly Camera cam;
    readonly MapCamera map;

    public CameraTests()
    {
        GameObject go = new GameObject("Cam");
        // The tag and starting position are set before InitNewScene and GetMainCamera, because the
        // later assertions expect the map camera to drive this Camera and to reset it back to (0,
        // 5, -10).
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 5, -10);
        cam = go.AddComponent<Camera>();
        var twMap = new TwMap.TwMap();
        twMap.InitNewScene();
        map = twMap.GetMainCamera();
    }

    [Fact]
    public void CameraSetsMasksPlanesFovDepthAndResetsToRecord()
    {
        map.ReMoveAllCullingMask();
        map.AddCullingMask("Hero");
        map.AddCullingMask("Monster");
        // Adding Hero a second time sets no extra bit. Removing Hero leaves 1024, which shows Hero
        // owns 2048 and Monster owns 1024.
        map.AddCullingMask("Hero");
        Assert.Equal(2048 | 1024, cam.cullingMask);
        map.ReMoveCullingMask("Hero");
        Assert.Equal(1024, cam.cullingMask);
        map.SetClippingPlanes(1, 300);
        map.SetFieldofView(40);
        map.SetDepth(3);
        Assert.Equal((1f, 300f, 40f, 3f), (cam.nearClipPlane, cam.farClipPlane, cam.fieldOfView, cam.depth));
        map.SetRotateEuler(30, 0, 0);
        cam.transform.position = Vector3.one;
        // The camera was rotated 30 degrees and moved to (1, 1, 1), so the reset must restore both
        // the recorded position and an identity rotation.
        map.SeRetCamera();
        MapKit.Near(new Vector3(0, 5, -10), cam.transform.position);
        Assert.True(cam.transform.rotation == Quaternion.identity);
    }

    [Fact]
    public void UnknownLayerNameChangesNoMask()
    {
        cam.cullingMask = 5;
        map.AddCullingMask("NoSuchLayer");
        map.ReMoveCullingMask("NoSuchLayer");
        Assert.Equal(5, cam.cullingMask);
    }

    [Fact]
    public void FirstPersonSitsOnTargetAndThirdPersonKeepsFirstOffset()
    {
        Transform hero = new GameObject("Hero").transform;
        map.ThirdPersonFollow(hero);
        hero.position = new Vector3(10, 0, 0);
        RunUntil(() =>
        {
            // The follow advances the camera a step per call, so it is repeated each frame. The
            // camera keeps its first offset from the hero, (0, 5, -10), and so ends near (10, 5,
            // -10).
            map.ThirdPersonFollow(hero);
            return cam.transform.position.x > 9.99f;
        });
        MapKit.Near(new Vector3(10, 5, -10), cam.transform.position, 0.02f);
        // First person parents the camera to the hero and places it 1.5 above the hero's origin in
        // local space.
        map.OnePersonFollow(hero, 1.5f);
        Assert.Same(hero, cam.transform.parent);
        MapKit.Near(new Vector3(0, 1.5f, 0), cam.transform.localPosition);
    }

    [Fact]
    public void MoveToPointSettlesWithinReachFacingIt()
    {
        Transform point = new GameObject("Point").transform;
        point.position = new Vector3(0, 5, 10);
        RunUntil(() =>
        {
            map.SetMoveTargetPos(point, 10);
            return Vector3.Distance(cam.transform.position, point.position) <= 0.8f;
        });
        Vector3 settled = cam.transform.position;
        // One more frame plus another SetMoveTargetPos call must leave the position exactly as it
        // was. Inside the reach of 0.8 the camera stops instead of creeping closer, while still
        // facing +z toward the point.
        Engine.Step();
        map.SetMoveTargetPos(point, 10);
        Assert.Equal(settled, cam.transform.position);
        MapKit.Near(Vector3.forward, cam.transform.forward);
    }

    [Fact]
    public void RoamTravelsThePathToItsEnd()
    {
        cam.transform.position = Vector3.zero;
        // The path runs from the origin to (0, 0, 10), then to (100, 0, 10). The iTween component
        // is gone once the roam finishes, and by then the camera faces along +x, the last leg.
        map.SetMapCameraRoam(500, new[] { new sVetor3 { z = 10 }, new sVetor3 { x = 100, z = 10 } });
        RunUntil(() => cam.GetComponent<iTween>() == null);
        MapKit.Near(new Vector3(100, 0, 10), cam.transform.position);
        Assert.True(cam.transform.forward.x > 0.9f);
    }

    [Fact]
    public void TweenMoveToCallsBackWithItsArgs()
    {
        object[] got = null;
        // The trailing "x" and 7 come back to the callback as one array when the move ends. A
        // second MoveTo on another object returns a different id.
        int id = iTweenExpand.MoveTo(cam.gameObject, new Vector3(3, 0, 0), 0.1f, args => got = args, "x", 7);
        Assert.NotEqual(id, iTweenExpand.MoveTo(new GameObject("Other"), Vector3.one, 0.1f, null));
        RunUntil(() => got != null);
        Assert.Equal(new object[] { "x", 7 }, got);
        MapKit.Near(new Vector3(3, 0, 0), cam.transform.position);
    }
}
