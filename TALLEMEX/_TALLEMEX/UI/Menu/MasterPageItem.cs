/*
 * Holds one side-menu entry: the visible title, the icon file name, the page Type to open and a
 * colour string copied from the event.
 */
using System;
using _TALLEMEX.Services;
using _TALLEMEX.ViewModels;
using _TALLEMEX.Models;
using _TALLEMEX.View;
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace _TALLEMEX.UI.Menu
{
	public class MasterPageItem
	{
		public string Title { get; set; }

		public string IconSource { get; set; }

		public Type PageSelected { get; set; }

		public string EventColor { get; set; }

		public string FourTroba { get; set; }

		public bool BoolFourTroba { get; set; }
	}
}
