/*
 * Plain data holders for automatic recognition output. A result groups a direction, a begin and
 * end time and a list of hypotheses; each hypothesis holds a quality value, plate text, rectangle,
 * best time, country and state. Both derive from the empty Detail class, so they can be handled
 * through one common base type.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer.DetectorEventDetails
{
	public class Detail
	{
		public Detail()
		{
		}
	}

	public class AutoRecognitionHypothesis : Detail
	{
		public UInt16 OCRQuality { get; set; }
		public String PlateFull { get; set; }
		public Rectangle PlateRectangle { get; set; }
		public DateTime TimeBest { get; set; }
		public String PlateCountry { get; set; }
		public String PlateState { get; set; }

		/// <summary>
		/// Leaves PlateFull, PlateCountry and PlateState null until they are assigned.
		/// </summary>
		public AutoRecognitionHypothesis() {}

		public AutoRecognitionHypothesis(UInt16 OCRQuality, String plateFull,
										 Rectangle plateRectangle, DateTime timeBest,
										 String country, String state)
		{
			// The this. prefix is needed because the parameter has the same name as the property.
			this.OCRQuality = OCRQuality;
			PlateFull = plateFull;
			PlateRectangle = plateRectangle;
			TimeBest = timeBest;
			PlateCountry = country;
			PlateState = state;
		}
	}

	public class AutoRecognitionResult : Detail
	{
		public EDirection Direction { get; set; }
		public List<AutoRecognitionHypothesis> Hypotheses { get; set; }
		public DateTime TimeBegin { get; set; }
		public DateTime TimeEnd { get; set; }

		public AutoRecognitionResult() {}

		public AutoRecognitionResult(EDirection direction,
									 List<AutoRecognitionHypothesis> hypotheses,
									 DateTime timeBegin, DateTime timeEnd)
		{
			Direction = direction;
			// The list reference is stored as passed, so later changes the caller makes to that
			// list show up in this result.
			Hypotheses = hypotheses;
			TimeBegin = timeBegin;
			TimeEnd = timeEnd;
		}
	}
}
