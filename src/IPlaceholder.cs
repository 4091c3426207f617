/*
 * Lets a view report the UIKit type it represents and its backing object.
 */
using System;
namespace MonoTouch.Design
{
	public interface IPlaceholder
	{
		Type ActualType { get; }
		object ActualObject { get; }
	}
}
