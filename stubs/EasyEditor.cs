// Stand-in for EasyEditor: its inspector attributes, which only the editor reads; inert at run time.
using System;

namespace EasyEditor
{
    public class InspectorAttribute : Attribute
    {
        public string group;
    }

    public class VisibilityAttribute : Attribute
    {
        public VisibilityAttribute(string id) { }
        public VisibilityAttribute(string id, object value) { }
    }
}
