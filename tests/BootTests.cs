using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Boot, Parse sign-in, cloud save, Facebook, remote config, reset and the Parse test console.</summary>
public class BootTests : GameTest
{
	static string Screen(string type) { return Commands.Run("show " + type); }

	static void Press(string button) { Assert.StartsWith("called", Commands.Run("call " + button)); PlayerLoop.Run(0.3f); }

	/// <summary>Presses a console button and waits for its answer on the console's message line.</summary>
	static void Press(ParseDemoScript demo, string button)
	{
		string before = demo.m_message.text;
		Press("ParseDemoScript." + button);
		Until(() => demo.m_message.text != before);
	}

	static string Message(ParseDemoScript demo) { return demo.m_message.text; }

	/// <summary>Runs frames until the condition holds; the stand-in services answer on worker threads.</summary>
	static void Until(System.Func<bool> done)
	{
		for (int i = 0; i < 300 && !done(); i++) { System.Threading.Thread.Sleep(5); PlayerLoop.Tick(); }
		Assert.True(done());
	}

	[Fact]
	public void ParseConsoleButtonsCallTheServerAndPrintTheResult()
	{
		Load("ParseDemo");
		var demo = Object.FindObjectOfType<ParseDemoScript>();
		demo.m_usernameField.text = "alice";
		demo.m_passwordField.text = "secret";
		Press(demo, "OnSignUpClicked");
		Assert.StartsWith("Sign Up Result: SUCCESS", Message(demo));
		string id = demo.m_objectIdField.text;
		Assert.Equal(ParseUser.CurrentUser.ObjectId, id);

		demo.m_dataField.text = "{\"GOLD\":\"5\"}";
		Press(demo, "OnSaveDataClicked");
		Assert.StartsWith("Save Data Result: SUCCESS", Message(demo));
		Press(demo, "OnLogoutClicked");
		Assert.StartsWith("Logout Result: SUCCESS", Message(demo));
		Assert.EndsWith("Please Login Before Fetch Data", Message(demo));
		Assert.Equal("", demo.m_dataField.text);

		Press(demo, "OnLoginClicked");
		Assert.StartsWith("Login Result: SUCCESS", Message(demo));
		Assert.Equal(id, demo.m_objectIdField.text);
		Assert.Equal("{\"GOLD\":\"5\"}", demo.m_dataField.text);

		demo.m_queryField.text = "{\"GOLD\":\"5\"}";
		Press(demo, "OnFindObjectClicked");
		Until(() => Message(demo).Contains("Result: " + id));

		Press("ParseDemoScript.OnLoginMethodChanged 2");
		Assert.False(demo.m_normalLoginObj.activeSelf);
		Assert.True(demo.m_facebookObj.activeSelf);
		demo.m_fbIdField.text = "fb-7";
		Press(demo, "OnLinkedClicked");
		Assert.StartsWith("Linked Result: SUCCESS", Message(demo));
		Assert.Equal("fb-7", demo.m_userIdField.text);
		Press(demo, "OnCheckAccountAvailableClicked");
		Assert.StartsWith("Check Account Null Result: ACCOUNT_EXIST", Message(demo));
		Press(demo, "OnUnlinkedClicked");
		Assert.StartsWith("Unlink Result: SUCCESS", Message(demo));
		Press(demo, "OnIsLinkedClicked");
		Assert.Equal("Check if Account is Linked With Facebook : False", Message(demo));

		Press(demo, "OnGetServerDateClicked");
		Assert.StartsWith("Server Date Result: SUCCESS", Message(demo));
		Press(demo, "OnGetRandomUserIdClicked");
		Assert.Contains("ObjectNotFound", Message(demo));
		Press(demo, "OnGetConfigClicked");
		Assert.Contains("ANDROID : ", Message(demo));
		Assert.Contains(demo.m_message.text, Screen("ParseDemoScript"));
	}
}
