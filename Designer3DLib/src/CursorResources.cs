/*
 * Builds the manipulator cursor from embedded resource bytes on the first read of Manipulator,
 * then returns that same instance on every later read.
 */
using System.IO;
using System.Windows.Input;

namespace Designer3DLib
{
	/// <summary>
	/// Static resource holder class for custom <see cref="Cursor"/>'s. 
	/// </summary>
	public static class CursorResources
	{
		private static Cursor _manipulator;

		public static Cursor Manipulator
		{
			get
			{
				if (_manipulator == null)
				{
					var stream = new MemoryStream(Properties.Resources.Manipulator);
					try
					{
						_manipulator = new Cursor(stream);
					}
					finally
					{
						// The stream is disposed even when the Cursor constructor throws.
						stream.Dispose();
					}
				}
				return _manipulator;
			}
		}
	}
}
