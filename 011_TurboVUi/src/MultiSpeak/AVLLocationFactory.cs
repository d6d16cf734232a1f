/*
 * Builds a MultiSpeak AVLLocation for one radio position fix. The radio id string becomes the
 * location's AVLID and the nested vehicle's AVLID and objectID. A single "Moving Update" event
 * carries the time and coordinates.
 */
using System;

namespace TurboVUi.MultiSpeak
{
	public class AVLLocationFactory
	{
		public AVLLocationFactory()
		{
		}

		public AVLLocation Create(uint radioId, string alias, DateTime dt, float lat, float lng)
		{
			// GMTTime is copied straight from dt, so local or unspecified times are rejected here.
			if (dt.Kind != DateTimeKind.Utc)
			{
				throw new Exception("Multispeak AVLLocationFactory dt must be UTC.");
			}

			string id = radioId.ToString();

			var avlLocation = new AVLLocation();
			avlLocation.AVLID = id;
			avlLocation.vehicle = CreateVehicle(id, alias);
			avlLocation.AVLEvent = new AVLEvent[] { CreateEvent(dt, avlLocation.vehicle.AVLID, lat, lng)};

			return avlLocation;
		}

		private vehicle CreateVehicle(string vehicleId, string alias)
		{
			return new vehicle()
			{
				name = alias,
				AVLID = vehicleId,
				objectID = vehicleId
			};
		}

		private AVLEvent CreateEvent(DateTime time, string vehicleId, float lat, float lng)
		{
			var avlEvent = new AVLEvent();
			// Combines the culture-formatted date and time with the vehicle id.
			avlEvent.objectID = time.ToShortDateString() + " " + time.ToLongTimeString() + " - " + vehicleId;
			avlEvent.GMTTime = time;
			// Each value is paired with its Specified flag, which tells XmlSerializer to emit the
			// optional element.
			avlEvent.GMTTimeSpecified = true;
			avlEvent.eventType = "Moving Update";
			avlEvent.GPS = new GPS();
			avlEvent.GPS.GPSValidity = true;
			avlEvent.GPS.GPSValiditySpecified = true;
			avlEvent.GPS.latitude = lat;
			avlEvent.GPS.latitudeSpecified = true;
			avlEvent.GPS.longitude = lng;
			avlEvent.GPS.longitudeSpecified = true;
			return avlEvent;
		}
	}
}
