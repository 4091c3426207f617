using System.IO;
using System.Xml;

namespace MonoTouch.Design
{
	/// <summary>
	/// Writes XML as Xcode saves its documents: the declaration always reads
	/// &lt;?xml version="1.0" encoding="UTF-8" standalone="no"?&gt; (whatever the TextWriter's
	/// encoding), elements are indented by four spaces, and a document may be only a declaration.
	/// </summary>
	public class XcodeStyleXmlWriter : XmlTextWriter
	{
		public XcodeStyleXmlWriter (TextWriter writer) : base (writer)
		{
			Formatting = Formatting.Indented;
			Indentation = 4;
		}

		public override void WriteStartDocument ()
		{
			WriteStartDocument (false);
		}

		// Written as a processing instruction: the base class would name the TextWriter's encoding.
		public override void WriteStartDocument (bool standalone)
		{
			WriteProcessingInstruction ("xml", "version=\"1.0\" encoding=\"UTF-8\" standalone=\"" + (standalone ? "yes" : "no") + "\"");
		}

		// The base class never saw a document start, so it is not asked to end one (its writers,
		// such as XDocument.Save, close every element they open).
		public override void WriteEndDocument ()
		{
		}
	}
}
