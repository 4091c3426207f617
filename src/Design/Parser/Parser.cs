using System.Xml.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// Builds the model of a document or of a part of one (a scene, a xib object) without creating
	/// native objects: ids, elements, structure, connections, constraints and metrics.
	/// </summary>
	public class Parser
	{
		public ModelObject Parse (XElement element, DeviceFamily targetRuntime)
		{
			var context = new ParseContext (null, element) { TargetRuntime = targetRuntime };
			new ModelParser ().Parse (context);
			return context.ModelObject;
		}

		sealed class ModelParser : ServerParser
		{
		}
	}
}
