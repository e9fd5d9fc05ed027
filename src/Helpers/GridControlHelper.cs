/*
 * Turns a grid's layout into a string and hands it, with the view name and grid name, to a
 * caller-supplied saver. Restores a layout by asking a loader for the string under the same two
 * names, encoding it as UTF-8 and applying it only when it is not empty.
 */
using System;
using System.IO;
using System.Text;
using DevExpress.Xpf.Grid;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
	public static class GridControlHelper
	{
		public static void SaveLayoutSettings(string viewName, DataControlBase grid, Action<string, string, string> saver)
		{
			var stream = new MemoryStream();
			grid.SaveLayoutToStream(stream);
			stream.Seek(0, SeekOrigin.Begin);
			var layout = "";
			using (var reader = new StreamReader(stream))
			{
				layout = reader.ReadToEnd();
			}

			saver(layout, viewName, grid.Name);
		}
		
		public static void RestoreLayoutSettings(string viewName, DataControlBase grid, Func<string, string, string> loader)
		{
			var stream = new MemoryStream(Encoding.UTF8.GetBytes(loader(viewName, grid.Name)));
			if (stream != null && stream.Length > 0)
				grid.RestoreLayoutFromStream(stream);
		}
	}
}
