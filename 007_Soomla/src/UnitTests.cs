/*
 * MonoBehaviour for exercising the Norronor Goliath client. Its public Test method enables logging
 * in debug builds and subscribes to "libra" events. It then initializes and starts Goliath and
 * queues one Init event. The static helpers each build one or more event objects with object
 * initializers, call Queue on each, then log a line naming the event and its sequence number. Test
 * calls only TestInitEvent, and Start and Update do not call Test, so it runs only when invoked
 * from elsewhere.
 */
using UnityEngine;
using Norronor;
using Norronor.GoliathCustom;
using static Norronor.GoliathEvents;
using System;
using Logger = Norronor.Logger;

public class UnitTests : MonoBehaviour
{
    void Start()
    {
    }


    void Update()
    {
    }


    /// <summary>
    /// Only LoginType is set; every other Init property keeps its default.
    /// </summary>
    protected static void TestInitEvent()
    {
        var event_init = new Init()
        {
            LoginType = "goliath-simple-login-type"
        };
        event_init.Queue();
	Logger.Log( string.Format( "Init 1 posted" ) );
    }


    protected static void TestClientInitEvent()
    {
        // Fills every identity, contact and profile field with fixed sample values, with UserVar
        // true and NotificationsEnabled false.
        var client_init = new ClientInit()
        {
		        UserVar = true,
            NotificationsEnabled = false,
            PushToken = "goliath-simple-push-token",
            FacebookId = "goliath-simple-facebook-id",
            FacebookIdForBusiness = "goliath-simple-facebookforbusiness-id",
		        GoogleGamerId = "goliath-simple-googlegamer-id",
            GooglePlusId = "goliath-simple-googleplus-id",
            NorronorId = "goliath-simple-norronor-id",

	        Dob = new DateTime( 2017, 08, 18 ),
	        Gender = "machine",
	        Email = "test_user@example.com",
	        DisplayName = "test_user",
            NotificationId = "goliath-simple-notification-id"
        };
        client_init.Queue();
		    Logger.Log( string.Format( "ClientInit 1 posted" ) );
	}


    protected static void TestSessionEvent()
    {
        // Both wallet counts are zero and LastMenu is an empty string.
        var event_session = new Session()
        {
            WalletGem = 0,
            WalletCoin = 0,
            LastMenu = ""
        };
        event_session.Queue();
	    Logger.Log( string.Format( "Session 1 posted" ) );
	}


    protected static void TestInappPurchaseEvent()
    {
        // The first two purchases have identical fields and are queued back to back, so the queue
        // receives the same payload twice.
        var event_inappPurchase_1 = new InAppPurchase()
        {
            PurchaseValue = 0.01,
            ProductId = "goliath-simple-product-id",
            ProductFamily = "goliath-simple-product-family",
            LocalCurrency = "BTC",
            LocalPrice = "0.1",
            Receipt = "goliath-simple-receipt-id"
        };
        event_inappPurchase_1.Queue();
		    Logger.Log( string.Format( "InAppPurchase 1 posted" ) );

		    var event_inappPurchase_2 = new InAppPurchase()
        {
            PurchaseValue = 0.01,
            ProductId = "goliath-simple-product-id",
            ProductFamily = "goliath-simple-product-family",
            LocalCurrency = "BTC",
            LocalPrice = "0.1",
            Receipt = "goliath-simple-receipt-id"
        };
        event_inappPurchase_2.Queue();
		    Logger.Log( string.Format( "InAppPurchase 2 posted" ) );

        // A verbatim string, so each \n is two literal characters (backslash and n) rather than a
        // newline. The long text gives the third purchase a much larger Receipt than the others.
        var receipt = @"HAMLET, PRINCE OF DENMARK\n\nby William Shakespeare\n\n\n\n\nPERSONS REPRESENTED.\n\nClaudius, King of Denmark.\nHamlet, Son to the former, and Nephew to the present King.\nPolonius, Lord Chamberlain.\nHoratio, Friend to Hamlet.\nLaertes, Son to Polonius.\nVoltimand, Courtier.\nCornelius, Courtier.\nRosencrantz, Courtier.\nGuildenstern, Courtier.\nOsric, Courtier.\nA Gentleman, Courtier.\nA Priest.\nMarcellus, Officer.\nBernardo, Officer.\nFrancisco, a Soldier\nReynaldo, Servant to Polonius.\nPlayers.\nTwo Clowns, Grave-diggers.\nFortinbras, Prince of Norway.\nA Captain.\nEnglish Ambassadors.\nGhost of Hamlet's Father.\n\nGertrude, Queen of Denmark, and Mother of Hamlet.\nOphelia, Daughter to Polonius.\n\nLords, Ladies, Officers, Soldiers, Sailors, Messengers, and other\nAttendants.\n\nSCENE. Elsinore.\n\n\n\nACT I.\n\nScene I. Elsinore. A platform before the Castle.\n\n[Francisco at his post. Enter to him Bernardo.]\n\nBer.\nWho's there?\n\nFran.\nNay, answer me: stand, and unfold yourself.\n\nBer.\nLong live the king!\n\nFran.\nBernardo?\n\nBer.\nHe.\n\nFran.\nYou come most carefully upon your hour.\n\nBer.\n'Tis now struck twelve. Get thee to bed, Francisco.\n\nFran.\nFor this relief much thanks: 'tis bitter cold,\nAnd I am sick at heart.\n\nBer.\nHave you had quiet guard?\n\nFran.\nNot a mouse stirring.\n\nBer.\nWell, good night.\nIf you do meet Horatio and Marcellus,\nThe rivals of my watch, bid them make haste.\n\nFran.\nI think I hear them.--Stand, ho! Who is there?\n\n[Enter Horatio and Marcellus.]\n\nHor.\nFriends to this ground.\n\nMar.\nAnd liegemen to the Dane.\n\nFran.\nGive you good-night.\n\nMar.\nO, farewell, honest soldier;\nWho hath reliev'd you?\n\nFran.\nBernardo has my place.\nGive you good-night.\n\n[Exit.]\n\nMar.\nHolla! Bernardo!\n\nBer.\nSay.\nWhat, is Horatio there?\n\nHor.\nA piece of him.\n\nBer.\nWelcome, Horatio:--Welcome, good Marcellus.\n\nMar.\nWhat, has this thing appear'd again to-night?\n\nBer.\nI have seen nothing.\n\nMar.\nHoratio says 'tis but our fantasy,\nAnd will not let belief take hold of him\nTouching this dreaded sight, twice seen of us:\nTherefore I have entreated him along\nWith us to watch the minutes of this night;\nThat, if again this apparition come\nHe may approve our eyes and speak to it.\n\nHor.\nTush, tush, 'twill not appear.\n\n";
            var event_inappPurchase_3 = new InAppPurchase()
            {
                PurchaseValue = 0.01,
                ProductId = "goliath-simple-product-id",
                ProductFamily = "goliath-simple-product-family",
                LocalCurrency = "BTC",
                LocalPrice = "0.1",
                Receipt = receipt
            };
            event_inappPurchase_3.Queue();
		    Logger.Log( string.Format( "InAppPurchase 3 posted" ) );
	}


    protected static void TestVirtualCurrencyPurchaseEvent()
    {
        // Two virtual-currency purchases with identical fields are queued one after the other;
        // CurrencyAmount is a fractional value, 0.01.
        var event_virtualCurrencyPurchase_1 = new VirtualCurrencyPurchase()
        {
            CurrencyName = "coins",
            CurrencyAmount = 0.01,
            ProductId = "goliath-simple-product-id",
            ProductFamily = "goliath-simple-product-family",
        };
        event_virtualCurrencyPurchase_1.Queue();
	    Logger.Log( string.Format( "VirtualCurrencyPurchase 1 posted" ) );

        var event_virtualCurrencyPurchase_2 = new VirtualCurrencyPurchase()
        {
            CurrencyName = "coins",
            CurrencyAmount = 0.01,
            ProductId = "goliath-simple-product-id",
            ProductFamily = "goliath-simple-product-family",
        };
        event_virtualCurrencyPurchase_2.Queue();
	    Logger.Log( string.Format( "VirtualCurrencyPurchase 2 posted" ) );
	}


    protected static void TestMatchEvent()
    {
        // Two Match events with the same Duration are queued in sequence.
        var event_match_1 = new Match()
        {
            Duration = 60
        };
        event_match_1.Queue();
		Logger.Log( string.Format( "Match 1 posted" ) );

		var event_match_2 = new Match()
        {
            Duration = 60
        };
        event_match_2.Queue();
		Logger.Log( string.Format( "Match 2 posted" ) );
	}


    protected static void TestConfigUpdateEvent()
    {
    }

    public void Test()
    {
        // Logger is enabled only in debug builds.
        if( Debug.isDebugBuild )
        {
            Logger.Enable();
        }
		
        Logger.Log( string.Format( "Begin tests" ) );

        // The subscriber is registered before Goliath starts. It treats args[0] as a Libra and
        // logs its Trial and Group.
        Norronor.Core.EventDispatcher.GlobalInstance.AddSubscriber( null, ( type, args) =>
        {
            Debug.Log( "****************************************** LIBRA EVENT" );
            var libra = args[0] as Libra;
            Logger.Log( string.Format( "Received Libra event: {0}, {1}", libra.Trial, libra.Group ) );
        }, "libra" );

        var soomla_app_secret = "YOUR_SOOMLA_APP_SECRET";
        var app_id            = "YOUR_APP_ID";
        var user_id           = "test_user_id0";
        var session_id        = "test_session0.w123456";

        // Init receives the secret and app id first, then UserId and SessionId are set before
        // Start. TestInitEvent queues its event only after Start has returned.
        var goliath = Goliath.Instance;
        goliath.Init( soomla_app_secret, app_id );
        goliath.UserId = user_id;
        goliath.SessionId = session_id;
        goliath.Start();

        TestInitEvent();
	    Logger.Log( string.Format( "End tests" ) );
    }
}
