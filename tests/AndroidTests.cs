/*
 * Tests for the Android layer, which answer through the AndroidDevice fake. Each test checks
 * permission state, permission requests with their three result events, and the like button, whose
 * link depends on the installed packages.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AndroidTests : GameTest
{
    [Fact]
    public void IsPermittedAnswersFromTheDevice()
    {
        // The fake device already holds the storage permission but not the camera.
        Assert.True(NativeActivity.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE));
        Assert.False(NativeActivity.IsPermitted(AndroidPermission.CAMERA));
    }

    [Fact]
    public void ARequestRaisesTheEventOfTheAnswerWithThePermissionsFullName()
    {
        var heard = new List<string>();
        NativeActivity.Permission granted = p => heard.Add("granted " + p), denied = p => heard.Add("denied " + p),
            forever = p => heard.Add("forever " + p);
        NativeActivity.OnPermissionGranted += granted;
        NativeActivity.OnPermissionDenied += denied;
        NativeActivity.OnPermissionDeniedForever += forever;
        AndroidDevice.Answer = AndroidDevice.UserAnswer.Deny;
        // Each request reports the answer set at that moment, except that the storage permission
        // is already held. That request comes back granted even though DenyForever is set.
        NativeActivity.RequestPremission(AndroidPermission.CAMERA);
        AndroidDevice.Answer = AndroidDevice.UserAnswer.DenyForever;
        NativeActivity.RequestPremission(AndroidPermission.RECORD_AUDIO);
        NativeActivity.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE);
        // The events arrive during the run and carry the permission's full Android name.
        Run(0.1f);
        // The events are static, so the handlers are removed to keep later tests from hearing
        // them.
        NativeActivity.OnPermissionGranted -= granted;
        NativeActivity.OnPermissionDenied -= denied;
        NativeActivity.OnPermissionDeniedForever -= forever;
        Assert.Equal(new[] { "denied android.permission.CAMERA", "forever android.permission.RECORD_AUDIO",
            "granted android.permission.WRITE_EXTERNAL_STORAGE" }, heard);
    }

    [Fact]
    public void TheLikeButtonOpensThePageInTheFacebookAppWhereInstalledElseInTheBrowser()
    {
        Run(1f);
        Click("SettingsButton");
        Run(1f);
        // The first click, with no Facebook app installed, opens the web page. The second, after
        // the app's package is installed, opens the app link.
        Click("LikeButton");
        AndroidDevice.InstalledPackages.AddRange(new[] { "com.other", "com.facebook.katana" });
        Click("LikeButton");
        Assert.Equal(new[] { "https://www.facebook.com/YOUR_FACEBOOK_PAGE", "fb://page/YOUR_FACEBOOK_PAGE_ID" }, EngineHost.OpenedUrls);
        Assert.Empty(EngineHost.Errors);
    }
}
