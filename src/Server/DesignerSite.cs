/*
 * Provides an ISite whose only stored state is Name; it always reports design mode and offers no
 * container, component or services.
 */
using System;
using System.ComponentModel;

namespace MonoTouch.Design.Server
{
	public class DesignerSite : ISite
	{
		public string Name  { get; set; }

		public IContainer Container {
			get { return null; }
		}

		public bool DesignMode {
			get { return true; }
		}

		public IComponent Component {
			get { return null; }
		}

		public object GetService (Type serviceType)
		{
			return null;
		}
	}
}
