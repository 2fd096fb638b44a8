/*
 * Parses XAML from a file or stream into an object graph, giving the parser a base URI so relative
 * references in the markup resolve.
 */
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System;

namespace XamlEditor
{
	public static class ModelHelper
	{
		public static object LoadModel(string filename)
		{
			using (System.IO.Stream stream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				return LoadModel(stream, filename);
			}
		}

		public static object LoadModel(System.IO.Stream stream, string streamUri)
		{
			// An empty string is not a valid absolute Uri, so the working directory is used as the
			// base instead.
			if (streamUri == "") streamUri = Environment.CurrentDirectory;
			System.Windows.Markup.ParserContext pc = new System.Windows.Markup.ParserContext() { BaseUri = new Uri(streamUri) };
			return System.Windows.Markup.XamlReader.Load(stream, pc);
		}
	}
}
