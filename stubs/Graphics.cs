// Stand-in for the host program's graphics types: the screen's window, its document and the
// named objects on it. The host itself is not rebuilt; these only let the screen's logic run.
using System;
using System.Collections.Generic;

namespace Graphics
{
    public interface IGWindow
    {
        double Width { get; set; }
        double Height { get; set; }
        double Left { get; set; }
        double Top { get; set; }
        string Title { get; set; }
        void Maximize();
        void Minimize();
        void Restore();
        void Close();
        void Print(string title);
    }

    public interface IGDocumentWrapper
    {
        IGWindow getWindow();
        object getScriptGraphicObjectByName(string name);
    }

    /// <summary>
    /// The screen's document: its named objects and its window. An unknown name gives null.
    /// </summary>
    public class GDocument : IGDocumentWrapper
    {
        public Dictionary<string, object> Objects { get; } = new Dictionary<string, object>();

        public IGWindow Window { get; set; }

        public IGWindow getWindow()
        {
            return Window;
        }

        public object getScriptGraphicObjectByName(string name)
        {
            return Objects.TryGetValue(name, out object obj) ? obj : null;
        }
    }
}

namespace Graphics.Objects
{
    public interface ITextBox : IDisposable
    {
        string Text { get; set; }
    }

    public interface ILabel : IDisposable
    {
        string Text { get; set; }
    }

    public interface IButton : IDisposable
    {
    }

    public interface IBitmap : IDisposable
    {
    }

    public interface IComboBox : IDisposable
    {
        void InsertItem(string item);
        int SelectedIndex { get; set; }
    }
}

namespace Graphics.Objects.ScriptObjects
{
    using Graphics.Objects;

    /// <summary>
    /// A text box, label, button or image of the screen.
    /// </summary>
    public class ScriptObject : ITextBox, ILabel, IButton, IBitmap
    {
        public string Text { get; set; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>
    /// The combo box: its items in the order they were inserted, and the selected index.
    /// </summary>
    public class ScriptComboBox : ScriptObject, IComboBox
    {
        public List<string> Items { get; } = new List<string>();

        public int SelectedIndex { get; set; } = -1;

        public void InsertItem(string item)
        {
            Items.Add(item);
        }
    }
}

namespace Graphics.Utils
{
    public static class ScreenTagItem
    {
        public static string NormalizeRuntimeCall(string expr)
        {
            return expr;
        }
    }
}
