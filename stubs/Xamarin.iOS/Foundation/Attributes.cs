// Stand-in for Foundation's registration attributes (the iOS platform cannot run here): names of classes and selectors.
using System;

namespace Foundation
{
	// On the methods, accessors and constructors that answer a selector (never on the stand-in's properties).
	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor, Inherited = true)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute ()
		{
		}

		public ExportAttribute (string selector)
		{
			Selector = selector;
		}

		public string Selector { get; set; }
	}

	// The Objective-C name of a class.
	[AttributeUsage (AttributeTargets.Class, Inherited = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute ()
		{
		}

		public RegisterAttribute (string name)
		{
			Name = name;
		}

		public RegisterAttribute (string name, bool isWrapper)
		{
			Name = name;
			IsWrapper = isWrapper;
		}

		public string Name { get; set; }
		public bool IsWrapper { get; set; }
		public bool SkipRegistration { get; set; }
	}
}
