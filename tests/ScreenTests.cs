// Tests of the e-mail screen joined as the host joins it: the real screen logic in the stand-in's
// document, tag store and logical unit. The store and translations are static, so every test is
// in this one class and sets what it needs.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Graphics;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using Kernel.Tag;
using LanguageEditor;
using netDumbster.smtp;
using Xunit;

/// <summary>
/// Each test makes its own screen, either through Open or with Activator; only the static tag store
/// and translation table carry over from one test to the next.
/// </summary>
public class ScreenTests
{
    /// <summary>
    /// Loaded once for all tests; Single throws if the assembly holds no type implementing
    /// IDocumentLogic, or more than one.
    /// </summary>
    private static readonly Type ScreenType = Assembly.Load("ScrEmailTpl02").GetTypes().Single(type => typeof(IDocumentLogic).IsAssignableFrom(type));

    /// <summary>
    /// Twelve names, the same eleven plain objects the host program builds plus ComboBox1, which
    /// Open alone makes a ScriptComboBox.
    /// </summary>
    private static readonly string[] Names = { "TextBox1", "TextBox2", "TextBox3", "Button1", "Button2", "Image1", "Label1", "Label2", "Label3", "Label4", "Label5", "ComboBox1" };

    private static int FreePort()
    {
        // Binding port 0 lets the system pick an unused loopback port; stopping the listener
        // releases it so the test's SMTP server can bind the same number.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Two mailboxes on 127.0.0.1:port in the store, and the screen opened on a document that
    /// holds every named object but those left out.
    /// </summary>
    private static (dynamic Screen, GDocument Document, LogicalUnit Unit) Open(int port, params string[] leftOut)
    {
        // Clearing first keeps tags from an earlier test out of this one; each slot i then gets
        // email, pass, smtp and port. The port is stored as an int, which the slot-order test
        // expects back unchanged.
        ViewerTagManager.Tags.Clear();
        for (int i = 0; i < 2; i++)
        {
            ViewerTagManager.Tags["EMAIL[" + i + "].email"] = "box" + i + "@example.com";
            ViewerTagManager.Tags["EMAIL[" + i + "].pass"] = "pass" + i;
            ViewerTagManager.Tags["EMAIL[" + i + "].smtp"] = "127.0.0.1";
            ViewerTagManager.Tags["EMAIL[" + i + "].port"] = port;
        }
        GDocument document = new GDocument();
        // Except drops every name passed in leftOut, so the document simply has no entry for it.
        foreach (string name in Names.Except(leftOut))
            document.Objects[name] = name == "ComboBox1" ? new ScriptComboBox() : new ScriptObject();
        dynamic screen = Activator.CreateInstance(ScreenType);
        screen.Document = document;
        LogicalUnit unit = new LogicalUnit(screen);
        // Open skips Startup, unlike the host program, so no service-client line reaches the
        // console; Startup has its own test.
        screen.OnOpenLogic(unit);
        return (screen, document, unit);
    }

    private static ScriptObject Named(GDocument document, string name)
    {
        return (ScriptObject)document.Objects[name];
    }

    /// <summary>
    /// The operator picks the mailbox, types the recipient, a subject and a message, and clicks
    /// Send; gives what Label4 then says.
    /// </summary>
    private static string Send(dynamic screen, GDocument document, LogicalUnit unit, int mailbox, string to)
    {
        ((ScriptComboBox)document.Objects["ComboBox1"]).SelectedIndex = mailbox;
        // Only the mailbox and recipient vary; the fixed subject and body are what the delivery
        // test checks on the received mail.
        Named(document, "TextBox1").Text = to;
        Named(document, "TextBox2").Text = "Pump 3 alarm";
        Named(document, "TextBox3").Text = "Pressure low.";
        screen.Button2_MouseUp(unit);
        return Named(document, "Label4").Text;
    }

    [Fact]
    public void OpenListsTheMailboxesInArrayOrderAndPrefillsTheMessage()
    {
        // Port 25 is never contacted here because nothing is sent.
        var (_, document, _) = Open(25);
        ScriptComboBox comboBox = (ScriptComboBox)document.Objects["ComboBox1"];
        Assert.Equal(new[] { "box0@example.com", "box1@example.com" }, comboBox.Items);
        // A fresh ScriptComboBox starts at -1, so 0 means opening the screen selected the first
        // mailbox.
        Assert.Equal(0, comboBox.SelectedIndex);
        Assert.StartsWith("Dear user,\n\nPlease insert your message here.", Named(document, "TextBox3").Text);
    }

    [Fact]
    public void SendDeliversTheMessageFromTheSelectedMailbox()
    {
        // The free port is used for both the SMTP server and the mailbox tags, so SendEmail
        // reaches this server.
        int port = FreePort();
        using SimpleSmtpServer server = Configuration.Configure().WithAddress(IPAddress.Loopback).WithPort(port).Build();
        var (screen, document, unit) = Open(port);
        Assert.Equal("E-mail sent successfully", Send(screen, document, unit, 1, "boss@example.org"));
        // Assert.Single fails on zero or several messages and returns the only one.
        SmtpMessage message = Assert.Single(server.ReceivedEmail);
        Assert.Equal("box1@example.com", message.FromAddress.Address);
        Assert.Equal("boss@example.org", Assert.Single(message.ToAddresses).Address);
        Assert.Equal("Pump 3 alarm", message.Subject);
        // Trim removes line breaks the SMTP transfer may add around the body.
        Assert.Equal("Pressure low.", message.MessageParts[0].BodyData.Trim());
    }

    [Fact]
    public void SendFailsWithoutRecipientOrWithoutServer()
    {
        int port = FreePort();
        using (SimpleSmtpServer server = Configuration.Configure().WithAddress(IPAddress.Loopback).WithPort(port).Build())
        {
            var (screen, document, unit) = Open(port);
            // An empty recipient gives the failure text, and the server receives nothing.
            Assert.Equal("This message has not been sent", Send(screen, document, unit, 0, ""));
            Assert.Equal(0, server.ReceivedEmailCount);
        }
        // The first server is disposed and this port is new, so nothing listens there; SendEmail
        // catches the connection failure and returns false.
        var (unserved, unservedDocument, unservedUnit) = Open(FreePort());
        Assert.Equal("This message has not been sent", Send(unserved, unservedDocument, unservedUnit, 0, "boss@example.org"));
    }

    [Fact]
    public void CaptionIsTheTranslationOfItsKeyOrTheKey()
    {
        // "Close" is left out of the table, so GetValue falls back to the key itself.
        LanguageRuntime.Translations.Clear();
        LanguageRuntime.Translations["Send Email"] = "E-Mail senden";
        dynamic screen = Activator.CreateInstance(ScreenType);
        Assert.Equal("E-Mail senden", (string)screen.Func____1441ac19_d0cc_4652_820c_0d7448499778(screen.GetTags1441ac19_d0cc_4652_820c_0d7448499778()));
        Assert.Equal("Close", (string)screen.Func____3d5d6521_da6b_4188_a213_5d30349a7024(screen.GetTags3d5d6521_da6b_4188_a213_5d30349a7024()));
    }

    [Fact]
    public void MailboxTagsComeInSlotOrderAndStayNullForAnUnknownIndex()
    {
        var (screen, _, _) = Open(2525);
        // Slot 1 yields its four tags in the order email, pass, smtp, port.
        ITagProperty[] tags = screen.GetTagsc1319a11_dbcb_44eb_b1af_4bcd4c46edaa(1);
        Assert.Equal(new object[] { "box1@example.com", "pass1", "127.0.0.1", 2525 }, tags.Select(tag => tag.ValueScript));
        // The store has no slot 5; the test expects four null entries rather than an exception.
        ITagProperty[] missing = screen.GetTagsc1319a11_dbcb_44eb_b1af_4bcd4c46edaa(5);
        Assert.Equal(4, missing.Length);
        Assert.All(missing, Assert.Null);
    }

    [Fact]
    public void ScreenTagHandlersRegisterOnceAndUnregister()
    {
        dynamic screen = Activator.CreateInstance(ScreenType);
        // A screen with no document and no unit still answers null for this expression.
        Assert.Null(screen.getScreenTagValue("#Mailbox.email"));
        int calls = 0;
        // Resets the counter, invokes the non-public raise method with "Mailbox" through
        // reflection, and returns how many handler calls that one raise made.
        int Raise(string handlerCall)
        {
            calls = 0;
            ScreenType.GetMethod(handlerCall, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { "Mailbox" });
            return calls;
        }
        void Count(string screenTag)
        {
            calls++;
        }
        // Each conversion of Count makes a new delegate of the same method and target.
        screen.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(Count));
        screen.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(Count));
        screen.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(Count));
        screen.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(Count));
        // Delegates built from the same method and target compare equal, so a count of 1 shows the
        // second registration was ignored.
        Assert.Equal(1, Raise("OnScreenTagChanging"));
        Assert.Equal(1, Raise("OnScreenTagChanged"));
        // A fresh but equal delegate is enough to remove the one registered earlier.
        screen.UnregisterOnScreenTagChanging(new ScreenTagChangingHandler(Count));
        screen.UnregisterOnScreenTagChanged(new ScreenTagChangedHandler(Count));
        Assert.Equal(0, Raise("OnScreenTagChanging"));
        Assert.Equal(0, Raise("OnScreenTagChanged"));
    }

    [Fact]
    public void DisposeDisposesEveryWiredObjectAndSkipsMissingOnes()
    {
        var (screen, document, _) = Open(25);
        screen.Dispose();
        Assert.All(document.Objects.Values, wired => Assert.True(((ScriptObject)wired).IsDisposed));
        // With Label5 missing from the document, Dispose must still finish and dispose every
        // object that is present.
        var (partial, partialDocument, _) = Open(25, "Label5");
        partial.Dispose();
        Assert.All(partialDocument.Objects.Values, wired => Assert.True(((ScriptObject)wired).IsDisposed));
    }

    [Fact]
    public void StartupRunsTheServiceClientWithStartup()
    {
        dynamic screen = Activator.CreateInstance(ScreenType);
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        // Console output is captured in the StringWriter; the finally block restores the real
        // writer even if Startup throws.
        Console.SetOut(output);
        try
        {
            screen.Startup(new LogicalUnit(screen));
        }
        finally
        {
            Console.SetOut(console);
        }
        // Trim strips the newline that Console.WriteLine appends.
        Assert.Equal("Service client: run with Startup", output.ToString().Trim());
    }
}
