/*
 * Bindable record of one Wi-Fi scan entry: Ssid, BSsid and an integer Level, plus display strings
 * for a level image, capabilities, state and state color.
 */
using System;
using ZendeTix.Core.Foundation;

namespace ZendeTix.Core
{
	public class WifiScanResult:ViewModelBase
	{
		private String ssid;
		private String bssid;
		private int level;
		private string levelImage;
		private string capabilities;
		private string state;
		private string stateColor;
		/// <summary>
		/// Every setter routes through ViewModelBase.Set with a reference to its backing field,
		/// which leaves the assignment to the base class.
		/// </summary>
		public String Ssid {
			get { return ssid; }
			set { 
				Set (ref ssid, value);
			}
		}

		public String BSsid {
			get { return bssid; }
			set { 
				Set (ref bssid, value);
			}
		}

		public int Level {
			get { return level; }
			set { 
				Set (ref level, value);
			}
		}

		public string LevelImage {
			get { return levelImage; }
			set { 
				Set (ref levelImage, value);
			}
		}

		public string Capabilities {
			get {
				return capabilities;
			}
			set {
				Set (ref capabilities, value);
			}
		}
		public string State {
			get {
				return state;
			}
			set {
				Set (ref state, value);
			}
		}

		public string StateColor {
			get {
				return stateColor;
			}
			set {
				Set (ref stateColor, value);
			}
		}
	}
}
