/*
 * Drives an email-sending screen. The Document setter binds the window and the named controls.
 * OnOpenLogic fills ComboBox1 with one address per entry of the dynamic "Email" tag array and
 * seeds the message box. Button2_MouseUp sends the typed To, Subject and Message through the
 * account chosen in ComboBox1 and reports the result in Label4. Account data is read per index
 * from tag paths of the form EMAIL[i].field;0, the GUID-suffixed GetTags methods list those same
 * paths for an index, and the Func____ methods return localized label texts. Document must be set
 * before any other member touches the controls or window.
 */
using System;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System.Linq;
using Kernel.Tag;
using LanguageEditor;
using Graphics.Utils;
using Kernel.AppClient;
using Kernel.Logic;
using PHIFunctionLibrary.Libs;
using System.Runtime.Serialization.Json;

namespace SmartView.CustomLogic
{
    /// <summary>
    /// Control fields belong to each instance, while the window and IsRunningWeb are static and
    /// shared by all instances of this class.
    /// </summary>
    public class ScrEmailTpl02 : IDocumentLogic, IDisposable
    {
        #region Wrapped Functions

        /// <summary>
        /// Static, so setting Document on any instance replaces the window for every instance, and
        /// Dispose on any instance sets it to null for all of them.
        /// </summary>
        private static IGWindow m_oWindow;

        #region Properties

        private static bool IsRunningWeb;

        #endregion Properties

        #region Fields

        private ITextBox m_TextBox1;
        private ITextBox m_TextBox2;
        private ITextBox m_TextBox3;
        private IButton m_Button2;
        private IButton m_Button1;
        private IBitmap m_Image1;
        private ILabel m_Label2;
        private ILabel m_Label1;
        private ILabel m_Label3;
        private ILabel m_Label4;
        private IComboBox m_ComboBox1;
        private ILabel m_Label5;
        #endregion Fields

        #region Set IGDocument

        /// <summary>
        /// Write-only. Each control is looked up by its name in the document and cast to the
        /// expected interface. A name that is not found gives a null field, but a control of
        /// another type makes the cast throw, and the fields after it stay unset.
        /// </summary>
        public IGDocumentWrapper Document
        {
            set
            {
                m_oWindow = value.getWindow();

                m_TextBox1 = (ITextBox)value.getScriptGraphicObjectByName("TextBox1");
                m_TextBox2 = (ITextBox)value.getScriptGraphicObjectByName("TextBox2");
                m_TextBox3 = (ITextBox)value.getScriptGraphicObjectByName("TextBox3");
                m_Button2 = (IButton)value.getScriptGraphicObjectByName("Button2");
                m_Button1 = (IButton)value.getScriptGraphicObjectByName("Button1");
                m_Image1 = (IBitmap)value.getScriptGraphicObjectByName("Image1");
                m_Label2 = (ILabel)value.getScriptGraphicObjectByName("Label2");
                m_Label1 = (ILabel)value.getScriptGraphicObjectByName("Label1");
                m_Label3 = (ILabel)value.getScriptGraphicObjectByName("Label3");
                m_Label4 = (ILabel)value.getScriptGraphicObjectByName("Label4");
                m_ComboBox1 = (IComboBox)value.getScriptGraphicObjectByName("ComboBox1");
                m_Label5 = (ILabel)value.getScriptGraphicObjectByName("Label5");
            }
        }

        #endregion Set IGDocument

        #region Window Functions

        #region Properties

        private static IGWindow Window
        {
            get { return m_oWindow; }
        }

        /// <summary>
        /// These wrappers forward straight to m_oWindow, so they throw NullReferenceException
        /// before Document is set or after Dispose.
        /// </summary>
        private static double Width
        {
            get { return m_oWindow.Width; }
            set { m_oWindow.Width = value; }
        }

        private static double Height
        {
            get { return m_oWindow.Height; }
            set { m_oWindow.Height = value; }
        }

        private static double Left
        {
            get { return m_oWindow.Left; }
            set { m_oWindow.Left = value; }
        }

        private static double Top
        {
            get { return m_oWindow.Top; }
            set { m_oWindow.Top = value; }
        }

        private static string Title
        {
            get { return m_oWindow.Title; }
            set { m_oWindow.Title = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Like the window properties above, these calls need a bound window, meaning Document was
        /// set and Dispose has not run yet.
        /// </summary>
        private static void Maximize()
        {
            m_oWindow.Maximize();
        }

        private static void Minimize()
        {
            m_oWindow.Minimize();
        }

        private static void Restore()
        {
            m_oWindow.Restore();
        }

        private static void Close()
        {
            m_oWindow.Close();
        }

        private static void Print(string title)
        {
            m_oWindow.Print(title);
        }

        #endregion Methods

        #endregion Window Functions

        #region Canvas Functions

        #region Shapes Properties and Variables

        private ITextBox TextBox1
        {
            get { return m_TextBox1; }
        }

        private ITextBox TextBox2
        {
            get { return m_TextBox2; }
        }

        private ITextBox TextBox3
        {
            get { return m_TextBox3; }
        }

        private IButton Button2
        {
            get { return m_Button2; }
        }

        private IButton Button1
        {
            get { return m_Button1; }
        }

        private IBitmap Image1
        {
            get { return m_Image1; }
        }

        private ILabel Label2
        {
            get { return m_Label2; }
        }

        private ILabel Label1
        {
            get { return m_Label1; }
        }

        private ILabel Label3
        {
            get { return m_Label3; }
        }

        private ILabel Label4
        {
            get { return m_Label4; }
        }

        private IComboBox ComboBox1
        {
            get { return m_ComboBox1; }
        }

        private ILabel Label5
        {
            get { return m_Label5; }
        }

        #endregion Shapes Properties and Variables

        /// <summary>
        /// The body is empty, so tags passed in here are not kept.
        /// </summary>
        public void setScreenTag(string varName, ScriptTagWrapper tag)
        {
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public ScriptTagWrapper getScreenTag(string varName)
        {
            return null;
        }

        /// <summary>
        /// Rewrites a screen-tag expression into a runtime call. The first dot-separated segment is
        /// resolved through getScreenTag, and the remaining segments are appended to the resolved
        /// name unchanged.
        /// </summary>
        public object getScreenTagValue(string screenTagExpr)
        {
            try
            {
                // Without a dot, the whole expression is the single segment.
                string[] segments = new string[] { screenTagExpr };
                if (screenTagExpr.Contains('.'))
                    segments = screenTagExpr.Split('.');

                // Every '#' is removed from the first segment before lookup, and the tag's _Name
                // is split at '/' keeping only the last part. For example, "#T1.Value" with a tag
                // named "Screen/T1" gives "T1".
                string resultExpr = getScreenTag(segments[0].Replace("#", ""))._Name.Split('/').Last();

                // Later segments are joined back with dots, so the example becomes "T1.Value"
                // before NormalizeRuntimeCall receives it.
                if (segments.Length > 1)
                {
                    for (int i = 1; i < segments.Length; i++)
                    {
                        resultExpr += '.' + segments[i];
                    }
                }
                return ScreenTagItem.NormalizeRuntimeCall(resultExpr);
            }
            catch
            {
            }
            // Any exception in the steps above, such as a null expression or a failed lookup, is
            // swallowed and ends here with null.
            return null;
        }

        public event ScreenTagChangingHandler ScreenTagChanging;

        /// <summary>
        /// Earlier copies of the same method on the same target are removed before adding.
        /// Registering handler A twice through this method therefore leaves one A in the list.
        /// </summary>
        public void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (ScreenTagChanging == null)
                ScreenTagChanging += handler;
            else
            {
                UnregisterOnScreenTagChanging(handler);
                ScreenTagChanging += handler;
            }
        }

        /// <summary>
        /// Matches by Method and Target rather than by delegate identity, so a freshly built
        /// delegate for the same method still removes the old one. GetInvocationList returns an
        /// array, so removing entries inside the loop does not disturb the iteration.
        /// </summary>
        public void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (ScreenTagChanging != null)
            {
                foreach (var del in ScreenTagChanging.GetInvocationList())
                {
                    if (del.Method == handler.Method && del.Target == handler.Target)
                        ScreenTagChanging -= (ScreenTagChangingHandler)del;
                }
            }
        }

        /// <summary>
        /// The null check stops raising from throwing when no handler is subscribed.
        /// </summary>
        private void OnScreenTagChanging(string screenTag)
        {
            if (ScreenTagChanging != null)
                ScreenTagChanging(screenTag);
        }

        public event ScreenTagChangedHandler ScreenTagChanged;

        /// <summary>
        /// Follows the same one-subscription-per-method-and-target rule as
        /// RegisterOnScreenTagChanging.
        /// </summary>
        public void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (ScreenTagChanged == null)
                ScreenTagChanged += handler;
            else
            {
                UnregisterOnScreenTagChanged(handler);
                ScreenTagChanged += handler;
            }
        }

        public void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (ScreenTagChanged != null)
            {
                foreach (var del in ScreenTagChanged.GetInvocationList())
                {
                    if (del.Method == handler.Method && del.Target == handler.Target)
                        ScreenTagChanged -= (ScreenTagChangedHandler)del;
                }
            }
        }

        private void OnScreenTagChanged(string screenTag)
        {
            if (ScreenTagChanged != null)
                ScreenTagChanged(screenTag);
        }

        /// <summary>
        /// Disposes each control that was found when Document was set, then clears the static
        /// window, which affects every instance sharing it.
        /// </summary>
        public void Dispose()
        {
            if (TextBox1 != null)
                TextBox1.Dispose();
            if (TextBox2 != null)
                TextBox2.Dispose();
            if (TextBox3 != null)
                TextBox3.Dispose();
            if (Button2 != null)
                Button2.Dispose();
            if (Button1 != null)
                Button1.Dispose();
            if (Image1 != null)
                Image1.Dispose();
            if (Label2 != null)
                Label2.Dispose();
            if (Label1 != null)
                Label1.Dispose();
            if (Label3 != null)
                Label3.Dispose();
            if (Label4 != null)
                Label4.Dispose();
            if (ComboBox1 != null)
                ComboBox1.Dispose();
            if (Label5 != null)
                Label5.Dispose();
            m_oWindow = null;
        }

        #endregion Canvas Functions

        #endregion Wrapped Functions

        /// <summary>
        /// The loop count is the current length of the dynamic Email array. For example, 3 entries
        /// give indexes 0, 1 and 2 and three combo items in that order. A combo index therefore
        /// equals the array index that Button2_MouseUp reads later.
        /// </summary>
        public void OnOpenLogic(ILogicalUnit sender)
        {

            for (int i = 0, l = SVTags.DynamicLength("Email"); i < l; i++)
            {
                // The index is passed to the logical unit before each read so that events and
                // screen tags are updated for EMAIL[i].
                sender.UpdateRegisteredEvents(new object[] { i }, true);
                sender.UpdateRegisteredScreenTags(new object[] { i }, true);
                // ValueScript is cast to string, so each entry's email value must be a string or
                // null, or the cast throws.
                ComboBox1.InsertItem((string)ViewerTagManager.GetTagProperty("EMAIL[" + i + "].email;0", true).ValueScript);
            }
            // Selects the first account so that Button2_MouseUp has an index to read without user
            // action.
            ComboBox1.SelectedIndex = 0;
            // Seeds the message body with a template greeting, using \n for the line breaks.
            TextBox3.Text = "Dear user,\n\nPlease insert your message here.\nBest Regards,\n\nQUAMELIN SmartView";
        }

        /// <summary>
        /// Lists the single tag that OnOpenLogic reads for index i. If the lookup throws, the slot
        /// stays null and the one-element array is still returned.
        /// </summary>
        public ITagProperty[] GetTags688caf90_9ec5_45ba_849c_7c9b50bfe266(int i)
        {
            ITagProperty[] Dynamic_Tag_Var_For_Script_Passing = new ITagProperty[1];
            try
            {
                Dynamic_Tag_Var_For_Script_Passing[0] = ViewerTagManager.GetTagProperty("EMAIL[" + i + "].email;0", true);
            }
            catch (Exception)
            {

            }
            return Dynamic_Tag_Var_For_Script_Passing;
        }
        /// <summary>
        /// Returns an empty array, so no screen tags are listed for this index.
        /// </summary>
        public ITagProperty[] GetScreenTags688caf90_9ec5_45ba_849c_7c9b50bfe266(int i)
        {
            return new ITagProperty[0];
        }

        /// <summary>
        /// Sends through the account at the combo's selected index, and registers that index with
        /// the logical unit first, as OnOpenLogic does.
        /// </summary>
        public void Button2_MouseUp(ILogicalUnit sender)
        {
            int i = ComboBox1.SelectedIndex;
            sender.UpdateRegisteredEvents(new object[] { i }, true);
            sender.UpdateRegisteredScreenTags(new object[] { i }, true);
            // Arguments are the sender address, the pass value, a fixed display name, then To,
            // Subject and Message from TextBox1 to TextBox3, then host and port. Port's
            // ValueScript is unboxed to int, so it must hold a boxed int or the cast throws before
            // anything is sent.
            bool sent = SVApplications.SendEmail((string)ViewerTagManager.GetTagProperty("EMAIL[" + i + "].email;0", true).ValueScript, (string)ViewerTagManager.GetTagProperty("EMAIL[" + i + "].pass;0", true).ValueScript, "QUAMELIN Email Sender", TextBox1.Text, TextBox2.Text, TextBox3.Text, (string)ViewerTagManager.GetTagProperty("EMAIL[" + i + "].smtp;0", true).ValueScript, (int)ViewerTagManager.GetTagProperty("EMAIL[" + i + "].port;0", true).ValueScript);
            SVApplications.Output((string)ViewerTagManager.GetTagProperty("EMAIL[" + i + "].email;0", true).ValueScript + ViewerTagManager.GetTagProperty("EMAIL[" + i + "].smtp;0", true).ValueScript + ViewerTagManager.GetTagProperty("EMAIL[" + i + "].port;0", true).ValueScript);
            // Label4 reports only the bool returned by SendEmail, without further detail.
            if (sent)
                Label4.Text = "E-mail sent successfully";
            else
                Label4.Text = "This message has not been sent";
        }
        /// <summary>
        /// Lists the four tags that Button2_MouseUp reads for an index, in the order email, pass,
        /// smtp, port. If one lookup throws, that slot and every later slot stay null.
        /// </summary>
        public ITagProperty[] GetTagsc1319a11_dbcb_44eb_b1af_4bcd4c46edaa(int index)
        {
            ITagProperty[] Dynamic_Tag_Var_For_Script_Passing = new ITagProperty[4];
            try
            {
                Dynamic_Tag_Var_For_Script_Passing[0] = ViewerTagManager.GetTagProperty("EMAIL[" + index + "].email;0", true);
                Dynamic_Tag_Var_For_Script_Passing[1] = ViewerTagManager.GetTagProperty("EMAIL[" + index + "].pass;0", true);
                Dynamic_Tag_Var_For_Script_Passing[2] = ViewerTagManager.GetTagProperty("EMAIL[" + index + "].smtp;0", true);
                Dynamic_Tag_Var_For_Script_Passing[3] = ViewerTagManager.GetTagProperty("EMAIL[" + index + "].port;0", true);
            }
            catch (Exception)
            {

            }
            return Dynamic_Tag_Var_For_Script_Passing;
        }
        public ITagProperty[] GetScreenTagsc1319a11_dbcb_44eb_b1af_4bcd4c46edaa(int index)
        {
            return new ITagProperty[0];
        }

        /// <summary>
        /// Returns the localized text for the key "Send Email". The tag array argument is not read,
        /// which matches the empty GetTags list that follows.
        /// </summary>
        public object Func____1441ac19_d0cc_4652_820c_0d7448499778(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {

            return LanguageRuntime.GetValue("Send Email");
        }
        public ITagProperty[] GetTags1441ac19_d0cc_4652_820c_0d7448499778()
        {
            return new ITagProperty[0];
        }
        public ITagProperty[] GetScreenTags1441ac19_d0cc_4652_820c_0d7448499778()
        {
            return new ITagProperty[0];
        }
        /// <summary>
        /// Same pattern for the key "Close".
        /// </summary>
        public object Func____3d5d6521_da6b_4188_a213_5d30349a7024(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {

            return LanguageRuntime.GetValue("Close");
        }
        public ITagProperty[] GetTags3d5d6521_da6b_4188_a213_5d30349a7024()
        {
            return new ITagProperty[0];
        }
        public ITagProperty[] GetScreenTags3d5d6521_da6b_4188_a213_5d30349a7024()
        {
            return new ITagProperty[0];
        }

        /// <summary>
        /// Same pattern for the key "To:".
        /// </summary>
        public object Func____2554cf4d_c7d0_4edf_a7d5_bddec23438b2(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {

            return LanguageRuntime.GetValue("To:");
        }
        public ITagProperty[] GetTags2554cf4d_c7d0_4edf_a7d5_bddec23438b2()
        {
            return new ITagProperty[0];
        }
        public ITagProperty[] GetScreenTags2554cf4d_c7d0_4edf_a7d5_bddec23438b2()
        {
            return new ITagProperty[0];
        }

        /// <summary>
        /// Same pattern for the key "Subject:".
        /// </summary>
        public object Func____5b6dd9f6_1aef_4c99_86f1_5c6e9aa4edb4(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {

            return LanguageRuntime.GetValue("Subject:");
        }
        public ITagProperty[] GetTags5b6dd9f6_1aef_4c99_86f1_5c6e9aa4edb4()
        {
            return new ITagProperty[0];
        }
        public ITagProperty[] GetScreenTags5b6dd9f6_1aef_4c99_86f1_5c6e9aa4edb4()
        {
            return new ITagProperty[0];
        }

        /// <summary>
        /// Same pattern for the key "Message:".
        /// </summary>
        public object Func____53d5ce71_9af8_42f1_9c0c_369308575062(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {

            return LanguageRuntime.GetValue("Message:");
        }
        public ITagProperty[] GetTags53d5ce71_9af8_42f1_9c0c_369308575062()
        {
            return new ITagProperty[0];
        }
        public ITagProperty[] GetScreenTags53d5ce71_9af8_42f1_9c0c_369308575062()
        {
            return new ITagProperty[0];
        }

        /// <summary>
        /// Same pattern for the key "From:".
        /// </summary>
        public object Func____5ab853aa_5157_4e62_8e6f_2ac3b95b8afb(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {

            return LanguageRuntime.GetValue("From:");
        }
        public ITagProperty[] GetTags5ab853aa_5157_4e62_8e6f_2ac3b95b8afb()
        {
            return new ITagProperty[0];
        }
        public ITagProperty[] GetScreenTags5ab853aa_5157_4e62_8e6f_2ac3b95b8afb()
        {
            return new ITagProperty[0];
        }

        /// <summary>
        /// Passes the name "Startup" to RunServiceClientHelper.RunServiceClient. It touches no
        /// control or window, so it does not depend on Document having been set.
        /// </summary>
        public void Startup(ILogicalUnit sender)
        {
            RunServiceClientHelper.RunServiceClient("Startup");
        }
    }
}
