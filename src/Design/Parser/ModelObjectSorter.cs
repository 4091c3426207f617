using System.Collections.Generic;
using System.Linq;

namespace MonoTouch.Design
{
	public static class ModelObjectSorter
	{
		/// <summary>
		/// Orders documents (scenes) so that each comes after the ones its segues lead to, directly
		/// or through scenes of the storyboard that are not among them: a tab bar or navigation
		/// controller is then loaded after the controllers it shows. Otherwise the order is kept;
		/// cycles are broken where they are met.
		/// </summary>
		public static IEnumerable<ModelObject> SortBySegue (IEnumerable<ModelObject> documents, Storyboard storyboard)
		{
			var list = documents.ToList ();
			var owners = new Dictionary<string, ModelObject> ();
			foreach (var document in list) {
				foreach (var model in new [] { document }.Concat (document.WalkChildren ())) {
					if (model.Id != null && !owners.ContainsKey (model.Id))
						owners [model.Id] = document;
				}
			}

			var result = new List<ModelObject> ();
			var visited = new HashSet<object> ();

			void Visit (ModelObject model)
			{
				foreach (var segue in new [] { model }.Concat (model.WalkChildren ()).OfType<Segue> ()) {
					ModelObject destination;
					if (segue.Destination == null || !visited.Add (segue.Destination))
						continue;
					if (owners.TryGetValue (segue.Destination, out destination))
						Add (destination);
					else if ((destination = storyboard?.FindById (segue.Destination)) != null)
						Visit (destination);
				}
			}

			void Add (ModelObject document)
			{
				if (!visited.Add (document))
					return;
				Visit (document);
				result.Add (document);
			}

			foreach (var document in list)
				Add (document);
			return result;
		}
	}
}
