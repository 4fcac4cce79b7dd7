/*
 * A width and height pair with an optional label, read from XML attributes and turned into display
 * or file name strings.
 */
namespace BrataRen.MergeDragons.Services.Screenshot {
	using UnityEngine;
	using System;
	using System.Xml;
	using System.Xml.Serialization;

	// The increment unit of the screensizes supported by the XML file.
	[System.Serializable]
	public class ShotSize {
		[XmlAttribute("width")]
		public int width = 0;
		
		[XmlAttribute("height")]
		public int height = 0;
		
		[XmlAttribute("label")]
		public string label = string.Empty;

		public ShotSize() {
		}

		public ShotSize(int x, int y) {
			this.width = x;
			this.height = y;
		}

		public override string ToString() {
			return "(" + this.width + "," + this.height + ")";
		}

		/// <summary>
		/// Gives for example 1024x768, while ToString gives (1024,768); the label appears in
		/// neither.
		/// </summary>
		public string GetFileNameBase() {
			return "" + this.width + "x" + this.height;
		}
	}
}
