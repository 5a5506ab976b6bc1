// Does the host's part for the e-mail screen and no more: loads the mailbox tags, builds the
// screen's document, starts and opens the screen logic, shows the screen on the console, takes
// the operator's input, clicks Send and closes the screen.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Graphics;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using Kernel.Tag;

foreach (string line in File.ReadAllLines(args[0]).Where(line => line.Contains('=')))
{
    string[] tag = line.Split('=', 2);
    ViewerTagManager.Tags[tag[0]] = int.TryParse(tag[1], out int number) ? number : tag[1];
}

GDocument document = new GDocument();
foreach (string name in new[] { "TextBox1", "TextBox2", "TextBox3", "Button1", "Button2", "Image1", "Label1", "Label2", "Label3", "Label4", "Label5" })
    document.Objects[name] = new ScriptObject();
ScriptComboBox comboBox = new ScriptComboBox();
document.Objects["ComboBox1"] = comboBox;
ScriptObject Named(string name) => (ScriptObject)document.Objects[name];

// The host loads the screen's logic class from its assembly.
Type screenType = Assembly.Load("ScrEmailTpl02").GetTypes().Single(type => typeof(IDocumentLogic).IsAssignableFrom(type));
dynamic screen = Activator.CreateInstance(screenType);
screen.Document = document;
LogicalUnit unit = new LogicalUnit(screen);
screen.Startup(unit);
screen.OnOpenLogic(unit);

// A caption provider is bound by the GUID of its script block, with the tags of its GetTags....
string Caption(string guid) => (string)screenType.GetMethod("Func____" + guid).Invoke(screen, new[] { screenType.GetMethod("GetTags" + guid).Invoke(screen, null) });
string from = Caption("5ab853aa_5157_4e62_8e6f_2ac3b95b8afb");
string to = Caption("2554cf4d_c7d0_4edf_a7d5_bddec23438b2");
string subject = Caption("5b6dd9f6_1aef_4c99_86f1_5c6e9aa4edb4");
string message = Caption("53d5ce71_9af8_42f1_9c0c_369308575062");
Console.WriteLine("[" + Caption("1441ac19_d0cc_4652_820c_0d7448499778") + "] [" + Caption("3d5d6521_da6b_4188_a213_5d30349a7024") + "]");
Console.WriteLine(from);
for (int k = 0; k < comboBox.Items.Count; k++)
    Console.WriteLine("  " + k + ": " + comboBox.Items[k] + (k == comboBox.SelectedIndex ? " (selected)" : ""));
Console.WriteLine(to);
Console.WriteLine(subject);
Console.WriteLine(message);
Console.WriteLine(Named("TextBox3").Text);
Console.WriteLine();

string Ask(string caption)
{
    Console.Write(caption + " ");
    return Console.ReadLine() ?? "";
}
string mailbox = Ask(from);
if (mailbox != "")
    comboBox.SelectedIndex = int.Parse(mailbox);
Named("TextBox1").Text = Ask(to);
Named("TextBox2").Text = Ask(subject);
string body = Ask(message);
if (body != "")
    Named("TextBox3").Text = body;

screen.Button2_MouseUp(unit);
Console.WriteLine(Named("Label4").Text);
screen.Dispose();
