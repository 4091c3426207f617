// Stand-in for the OpenGLES namespace (the iOS platform cannot run here): src only imports it, so it holds nothing usable.
namespace OpenGLES
{
	internal static class OpenGLESNamespace
	{
	}
}
