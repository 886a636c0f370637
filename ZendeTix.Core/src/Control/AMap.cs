/*
 * Defines a map view for Xamarin.Forms pages. Its state is held in bindable properties that view
 * models can bind to: pins and a pin-change counter, a marker, a moving position, a queried
 * address, zoom level, center, visible bounds and current location. Three public methods raise the
 * map-loaded, marker-moved and camera-change-finished events, passing their data in the two
 * EventArgs types declared below. Properties and events are independent: raising an event writes
 * no property, and setting a property raises none of these events.
 */
using System;
using Xamarin.Forms;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Model;
using Xamarin.Forms.Maps;

namespace ZendeTix.Core.Control
{
		public class AMap : View
	{
		public ObservableRangeCollection<MapPin> Pins {
			get{ return (ObservableRangeCollection<MapPin>)GetValue (PinsProperty); }
			set{ SetValue (PinsProperty, value); }
		}

		/// <summary>
		/// Registered under the name "Positioner" and read and written through the Positioner
		/// property below; it defaults to null.
		/// </summary>
		public static readonly BindableProperty MarkerProperty =
            BindableProperty.Create("Positioner", typeof(MarkerData), typeof(AMap), default(MarkerData)); //标识

        /// <summary>
        /// A plain field with no bindable property behind it, so assigning it notifies no binding.
        /// </summary>
        public MarkerData PositionerData;

        public static readonly BindableProperty PinsProperty =
			BindableProperty.Create ("Pins", typeof(ObservableRangeCollection<MapPin>), typeof(AMap), default(ObservableRangeCollection<MapPin>));

		///分类检索 图钉变化次数
		public int PinsChangeNumber {
			get{ return (int)GetValue (PinsChangeNumberProperty); }
			set{ SetValue (PinsChangeNumberProperty, value); }
		}

		/// <summary>
		/// Defaults to 0. It is a separate bindable value, so changing it raises its own property
		/// change, apart from any change to the Pins collection.
		/// </summary>
		public static readonly BindableProperty PinsChangeNumberProperty =
			BindableProperty.Create ("PinsChangeNumber", typeof(int), typeof(AMap), default(int));

        //标识
        public MarkerData Positioner
        {
            get { return (MarkerData)GetValue(MarkerProperty); }
            set { SetValue(MarkerProperty, value); }
        }

        /// <summary>
        /// Defaults to default(Position), which is latitude 0 and longitude 0, not NaN like the
        /// center and bounds.
        /// </summary>
        public static readonly BindableProperty MovingPositionProperty =
			BindableProperty.Create ("MovingPosition", typeof(Position), typeof(AMap), default(Position));

		//地图移动坐标
		public Position MovingPosition {
			get{ return (Position)GetValue (MovingPositionProperty); }
			set{ SetValue (MovingPositionProperty, value); }
		}

		public static readonly BindableProperty QueryAddressProperty = 
			BindableProperty.Create ("QueryAddress", typeof(MarkerData), typeof(AMap), default(MarkerData));//查询地址

		//查询地址坐标
		public MarkerData QueryAddress {
			get{ return (MarkerData)GetValue (QueryAddressProperty); }
			set{ SetValue (QueryAddressProperty, value); }
		}


		/// <summary>
		/// Defaults to 15 when no value is set.
		/// </summary>
		public static readonly BindableProperty ZoomLevelProperty =
			BindableProperty.Create ("ZoomLevel", typeof(float), typeof(AMap), 15f); //地图缩放等级

		public float ZoomLevel {
			get { return (float)GetValue (ZoomLevelProperty); }
			set { SetValue (ZoomLevelProperty, value); }
		}

		/// <summary>
		/// Center, Northeast, Southwest and CurrentLocation default to a NaN position, so
		/// double.IsNaN on Latitude tells an unset value apart from a real coordinate such as 0,0.
		/// </summary>
		public static readonly BindableProperty CenterProperty = 
			BindableProperty.Create("Center", typeof(Position), typeof(AMap), new Position(Double.NaN, Double.NaN));//地图中心

		/// <summary>
		/// Gets or sets the center of this map in latitude/longitude coordinates.
		/// </summary>
		/// <value>The center.</value>
		public Position Center {
			get { return (Position)GetValue (CenterProperty); }
			set { SetValue (CenterProperty, value); }
		}

		public static readonly BindableProperty NortheastProperty = 
			BindableProperty.Create("Northeast", typeof(Position), typeof(AMap), new Position(Double.NaN, Double.NaN));//地图边界 东北最远点

		//地图边界
		public Position Northeast {
			get{ return (Position)GetValue (NortheastProperty); }
			set{ SetValue (NortheastProperty, value); }
		}

		public static readonly BindableProperty SouthwestProperty = 
			BindableProperty.Create("Southwest", typeof(Position), typeof(AMap), new Position(Double.NaN, Double.NaN));//地图边界 西南边界最远点

		//地图边界
		public Position Southwest {
			get{ return (Position)GetValue (SouthwestProperty); }
			set{ SetValue (SouthwestProperty, value); }
		}

		public static readonly BindableProperty CurrentLocationProperty = 
			BindableProperty.Create ("CurrentLocation", typeof(Position), typeof(AMap), new Position(Double.NaN,Double.NaN));//现在坐标

		//现在坐标
		public Position CurrentLocation{
			get{ return (Position)GetValue (CurrentLocationProperty); }
			set{ SetValue (CurrentLocationProperty, value); }
		}

		//地图已加载完成事件
		public event EventHandler<EventArgs> OnMapLoaded;

		//地图已加载完成
		public void SendMapLoaded() {
			OnMapLoaded?.Invoke(this, EventArgs.Empty);
		}

		//标记移动完成
		public event EventHandler<EventArgs> OnMarkerMove;

		//标记移动完成
		public void MarkerMove(MarkerData md)
		{
			// The event is declared with plain EventArgs, so a handler must cast its args to
			// MoveMarkerChangeFinishEventArgs to read the marker.
			OnMarkerMove?.Invoke(this, new MoveMarkerChangeFinishEventArgs(md));
		}

		//地图移动完成事件
		public event EventHandler<EventArgs> OnMapCameraChangeFinish;

		//地图移动完成
		public void SendMapCameraChangeFinish(Position cameraPosition,Position Northeast,Position Southwest)
		{
			// The Northeast and Southwest parameters hide the properties of the same name, so only
			// the event args receive them and the bindable properties keep their old values.
			OnMapCameraChangeFinish?.Invoke(this, new MapCameraChangeFinishEventArgs(cameraPosition,Northeast,Southwest));
		}
	}

	public class MoveMarkerChangeFinishEventArgs : EventArgs
	{
        //标识
        public MarkerData markerdata { get; }
        public MoveMarkerChangeFinishEventArgs(MarkerData md)
		{
                markerdata = md;
		}
	}

	public class MapCameraChangeFinishEventArgs : EventArgs
	{
		public Position CameraPosition { get; }

		public Position Northeast { get; }

		public Position Southwest { get; }

		public MapCameraChangeFinishEventArgs(Position cameraPosition,Position northeast,Position southwest)
		{
			CameraPosition = cameraPosition;
			Northeast = northeast;
			Southwest = southwest;
		}
	}
}
