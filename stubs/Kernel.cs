// Stand-in for the host program's kernel: its tag store, the screen logic's contract, the
// logical unit that reaches the screen's tag providers, and its service client. The host itself
// is not rebuilt; these only let the screen's logic run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Kernel.Tag
{
    public interface ITagProperty
    {
        object ValueScript { get; }
    }

    public class ScriptTagWrapper
    {
        public string _Name;
    }

    /// <summary>
    /// The host's tag store: one dictionary of tag values, filled by the host part, names compared
    /// ignoring case.
    /// </summary>
    public static class ViewerTagManager
    {
        public static Dictionary<string, object> Tags { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        private class TagProperty : ITagProperty
        {
            public object ValueScript { get; set; }
        }

        /// <summary>
        /// The tag of that name; the host's ";0" qualifier is left off the lookup. A name the store
        /// does not hold throws KeyNotFoundException.
        /// </summary>
        public static ITagProperty GetTagProperty(string name, bool script)
        {
            int qualifier = name.IndexOf(';');
            return new TagProperty { ValueScript = Tags[qualifier < 0 ? name : name.Substring(0, qualifier)] };
        }
    }

    public static class SVTags
    {
        /// <summary>
        /// One more than the highest index i of a tag "arrayName[i]..." in the store; 0 when none.
        /// </summary>
        public static int DynamicLength(string arrayName)
        {
            string prefix = arrayName + "[";
            int length = 0;
            foreach (string name in ViewerTagManager.Tags.Keys)
            {
                int end = name.IndexOf(']');
                if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && end > prefix.Length
                    && int.TryParse(name.Substring(prefix.Length, end - prefix.Length), out int index))
                    length = Math.Max(length, index + 1);
            }
            return length;
        }
    }
}

namespace Kernel.Logic
{
    using Graphics;
    using Kernel.Tag;

    public delegate void ScreenTagChangingHandler(string screenTag);

    public delegate void ScreenTagChangedHandler(string screenTag);

    public interface IDocumentLogic
    {
        IGDocumentWrapper Document { set; }
        void setScreenTag(string varName, ScriptTagWrapper tag);
        ScriptTagWrapper getScreenTag(string varName);
        object getScreenTagValue(string screenTagExpr);
        void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler);
        void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler);
        void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler);
        void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler);
    }

    public interface ILogicalUnit
    {
        void UpdateRegisteredEvents(object[] args, bool update);
        void UpdateRegisteredScreenTags(object[] args, bool update);
    }

    /// <summary>
    /// The logical unit of one screen logic object. Rebinding it to args calls the logic's public
    /// GetTags... (or GetScreenTags...) providers whose parameters fit args, and keeps the tags
    /// they return as the unit's registered tags.
    /// </summary>
    public class LogicalUnit : ILogicalUnit
    {
        private readonly object m_Logic;

        public LogicalUnit(object logic)
        {
            m_Logic = logic;
        }

        public List<ITagProperty> Tags { get; private set; } = new List<ITagProperty>();

        public List<ITagProperty> ScreenTags { get; private set; } = new List<ITagProperty>();

        public void UpdateRegisteredEvents(object[] args, bool update)
        {
            Tags = CallProviders("GetTags", args);
        }

        public void UpdateRegisteredScreenTags(object[] args, bool update)
        {
            ScreenTags = CallProviders("GetScreenTags", args);
        }

        private List<ITagProperty> CallProviders(string prefix, object[] args)
        {
            List<ITagProperty> tags = new List<ITagProperty>();
            foreach (MethodInfo method in m_Logic.GetType().GetMethods())
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.Name.StartsWith(prefix) && method.ReturnType == typeof(ITagProperty[]) && parameters.Length == args.Length
                    && parameters.Select((parameter, k) => parameter.ParameterType.IsInstanceOfType(args[k])).All(fits => fits))
                    tags.AddRange((ITagProperty[])method.Invoke(m_Logic, args));
            }
            return tags;
        }
    }
}

namespace Kernel.AppClient
{
    /// <summary>
    /// The host's service client is a program of its own; this only names what it was asked to run.
    /// </summary>
    public static class RunServiceClientHelper
    {
        public static void RunServiceClient(string argument)
        {
            Console.WriteLine("Service client: run with " + argument);
        }
    }
}
