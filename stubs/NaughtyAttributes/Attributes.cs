// Stand-in for NaughtyAttributes (inspector attributes for Unity): the two attributes src/ puts on fields.
// They only mark fields for the editor; nothing reads them here.
using System;

namespace NaughtyAttributes
{
    public class BoxGroupAttribute : Attribute
    {
        public string Name { get; private set; }
        public BoxGroupAttribute(string name = "") { Name = name; }
    }

    public class ReadOnlyAttribute : Attribute { }
}
