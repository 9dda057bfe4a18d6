using System;
using System.Collections.Generic;
using com.ralvetro.services.PushNotificationService;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PushNotificationTests : GameTest
{
    /// <summary>
    /// The payload carries 10 currency under key. Any other key means no currency.
    /// </summary>
    static OSNotificationPayload Gift(string title, string key = "virtualCurrency") =>
        new OSNotificationPayload(title, "Enjoy!", new Dictionary<string, object> { { key, "10" } });

    static string Text(string name) => Find(name).GetComponent<Text>().text;

    static bool Shown => Find("PushNotification/Components") != null;

    [Fact]
    public void AGiftReceivedOrOpenedShowsItsTitleAndTextAndGivesTheCurrency()
    {
        Run(1f);
        Assert.True(OneSignalHost.Receive(Gift("Hello")));
        Run(0.5f);
        Assert.True(Shown);
        Assert.Equal(("Hello", "Enjoy!"), (Text("PushTitle"), Text("PushMessage")));
        // A null title falls back to the default. Opening credits another 10, giving 20.
        Assert.True(OneSignalHost.Open(Gift(null)));
        Assert.Equal(PushNotificationHandler.defaultNotificationTitle, Text("PushTitle"));
        Assert.Equal(20, IAPStore.GetBalance("vc"));
        Assert.True(PushNotification.isNotificationPopUpOpen);
    }

    [Fact]
    public void AGiftDuringPlayTutorialPopupOrSettingsWaitsForTheNextStartOfItsScene()
    {
        Run(1f);
        // Each blocking state is turned on in turn. The gift is held, uncredited, until GAMEPLAY
        // loads again.
        foreach (Action<bool> state in new Action<bool>[] { b => GlobalData.isInGamePlay = b, b => GlobalData.isInTutorial = b,
            b => Notification.Instance.isOpened = b, b => Settings.isSetting = b })
        {
            state(true);
            OneSignalHost.Receive(Gift("Later"));
            Run(1f);
            Assert.False(Shown);
            state(false);
        }
        Assert.Equal(0, IAPStore.GetBalance("vc"));
        Load(Navigation.LEVEL.GAMEPLAY);
        Run(1f);
        Assert.Equal("Later", Text("PushTitle"));
        // Four gifts were held, yet one credit of 10 with the last title is expected.
        Assert.Equal(10, IAPStore.GetBalance("vc"));
    }

    [Fact]
    public void ANotificationWithoutCurrencyDoesNothing()
    {
        Run(1f);
        OneSignalHost.Receive(Gift("Hi", "other"));
        // A null data dictionary must not throw.
        OneSignalHost.Open(new OSNotificationPayload("Hi", "x", null));
        Run(1f);
        Assert.False(Shown);
        Assert.False(PushNotificationHandler.isPushNotificationPending);
        Assert.Equal(0, IAPStore.GetBalance("vc"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ClosingThePopupHidesItAndClearsTheMessage()
    {
        Run(1f);
        OneSignalHost.Receive(Gift("Hello"));
        Run(0.5f);
        Click("ClosePush");
        Run(1f);
        Assert.False(Shown);
        Assert.Null(Find("PushNotification/Background"));
        Assert.Equal("", PushNotificationHandler.message + PushNotificationHandler.title);
        Assert.False(PushNotification.isNotificationPopUpOpen);
    }

    [Fact]
    public void SetPlayerExpertiseTagsThePlayerByTheThresholds()
    {
        // 300 and up is expert, 100–299 is average and below 100 is beginner.
        foreach (var (score, type) in new[] { (300, "expert"), (299, "average"), (100, "average"), (99, "beginner") })
        {
            PushNotificationHandler.Instance.SetPlayerExpertise(score);
            Assert.Equal(type, OneSignalHost.Tags["playerType"]);
        }
    }
}
