/*
 * Presents a radiometer on a form: each received packet is decoded by the instrument, recorded in
 * the background, stored as a raw radiation point and shown converted to the chosen unit. The unit
 * string picks an ActinometryUnitMeasure, which drives the conversion both for live values and for
 * chart redraws. The settings dialog changes the coefficient, offset and unit, then redraws the
 * chart from the stored points. The settings are written back to XML for persistence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

using CYVENIA.Meteo.Service;
using CYVENIA.Meteo.Service.DateAndTime;

using CYVENIA.Communication;

namespace CYVENIA.Meteo.D6271
{
	class RadiometerPresenter : DevicePresenter
	{
		RadiometerInterface iView;
		SF08 instrument;

		/// <summary>
		/// Static, so every presenter instance shares these 06:00 and 18:00 boundaries, and the
		/// setter changes them for all instances.
		/// </summary>
		private static H24StormsCriteria criteria = new H24StormsCriteria(new TimeOfDayCriteria("06:00", ""), new TimeOfDayCriteria("18:00", ""));
		protected override H24StormsCriteria Criteria
		{
			get { return criteria; }
			set { criteria = value; }
		}
		private string _measure;
		private ActinometryUnitMeasure _unitMeasure;
		public IDateTime _dateTime;

		private List<Points> _points;

		public RadiometerPresenter(string name, RadiometerInterface iView, SF08 instrument, ILink iLink, string measure, IDateTime dateTime)
			: this(name, iView, instrument, iLink, measure)
		{
			_dateTime = dateTime;
		}

		protected Queue<double> queue = new Queue<double>();

		public RadiometerPresenter(string name, RadiometerInterface iView, SF08 instrument, ILink iLink, string measure)
			:base(name, iLink, new Descriptor(iView.GetType()))
		{
			_points = new List<Points>();
			this.instrument = instrument;
			this.iView  = iView;
			_measure = measure;
			// An empty or null measure falls back to kilowatts per square metre, which is the unit
			// the raw radiation value is displayed in unchanged.
			if (string.IsNullOrEmpty(measure)) _measure = "кВт/м²";
			_unitMeasure = GetUnitMeasure(_measure);
			iView.SetData(instrument.Coefficient, instrument.Offset, _measure);
		}

		public RadiometerPresenter(string name, RadiometerInterface iView, SF08 instrument, ILink iLink)
			:base(name, iLink, new Descriptor(iView.GetType()))
		{
			this.instrument = instrument;
			this.iView  = iView;
			_points = new List<Points>();
			iView.SetData(instrument.Coefficient, instrument.Offset, "");
		}

		protected override void PacketReceived(object sender, ReceiveEventArgs e)
		{
			double? value = 0;

			try
			{
				instrument.Readin(e.Packet.Data);
#pragma warning disable 4014

				// The recording is not awaited, so packet handling goes on at once; its exceptions
				// only reach the console.
				Task.Run(async () =>
				{
					try
					{
						await recorder.RecordAsync(instrument, _dateTime);
					}
					catch (Exception e1)
					{
						Console.WriteLine(e1.Message + " " + e1.StackTrace);
					}
				});
#pragma warning restore 4014
				// The raw value is stored rather than the converted one, so a later unit change
				// can redraw the history in the new unit.
				_points.Add(new Points {Time = _dateTime.DateTime, Radiation = instrument.Measuring.Radiation});
				switch (_unitMeasure)
				{
						case ActinometryUnitMeasure.Watt:
						// A raw 0.5 shows as 500 in watts or 1.8 in megajoules.
						value = instrument.Measuring.Radiation * 1000;
						break;
						case ActinometryUnitMeasure.MegaJoule:
						value = instrument.Measuring.Radiation * 3.6;
						break;
						default:
						value = instrument.Measuring.Radiation;
						break;
				}

				iView.SetData(value, instrument.Millivolt, "Исправен", _dateTime);
			}
			catch (ReceiveTimeoutException ex)
			{
				// A timeout blanks the value and millivolt readings and shows the message; other
				// errors only set the status text.
				iView.SetData(null, null, ex.Message, _dateTime);
			}
			catch (Exception ex)
			{
				iView.Status = ex.Message;
			}
		}

		/// <summary>
		/// On the first call the queue fills with five copies of the current millivolt reading;
		/// after that, one new reading joins per call. The highest and lowest are dropped and the
		/// other three averaged, e.g. 1, 2, 3, 4, 10 gives (20 - 10 - 1) / 3 = 3. The oldest
		/// reading is then removed.
		/// </summary>
		private SF08 filtrQueue(SF08 curInstr)
		{
			while (queue.Count < 5)
			{
				queue.Enqueue(curInstr.Millivolt);
			}

			var avg = (queue.Sum() - queue.Max() - queue.Min()) / 3;

			curInstr.Readin(avg);

			queue.Dequeue();

			return curInstr;
		}

		public void ShowPropertiesDialog()
		{
			RadiometerSettingDialog dialog = new RadiometerSettingDialog(instrument);

			dialog.Text = base.Text;
			dialog.Measure = _measure;
			if (dialog.ShowDialog() != DialogResult.OK) return;

			if (dialog.Measure != _measure)
			{
				// The unit is switched before Update so the redrawn chart uses the new conversion.
				_unitMeasure = GetUnitMeasure(dialog.Measure);
			}
			Update();

			// The assignments inside the call store the dialog values and pass them to the view in
			// one step.
			iView.SetData(instrument.Coefficient = dialog.Coefficient, instrument.Offset = dialog.Offset, _measure = dialog.Measure);
		}

		public override XmlElement FillXmlElement(XmlElement xmlElement)
		{
			xmlElement.SetAttribute("coefficient", instrument.Coefficient.ToString());
			xmlElement.SetAttribute("offset", instrument.Offset.ToString());
			xmlElement.SetAttribute("measure", _measure);

			return base.FillXmlElement(xmlElement);
		}

		public void SetDateTime(IDateTime dateTime)
		{
			_dateTime = dateTime;
		}

		public override void RunChartViewer(string parameter)
		{
			base.RunChartViewer(parameter + _dateTime.GetParametersForCommandLine());
		}

		/// <summary>
		/// Any unrecognised string maps to kilowatts.
		/// </summary>
		private ActinometryUnitMeasure GetUnitMeasure(string measure)
		{
			switch (measure)
			{
				case "Вт/м²":
					return ActinometryUnitMeasure.Watt;
				case "кВт/м²":
					return ActinometryUnitMeasure.KiloWatt;
				case "МДж/м²":
					return ActinometryUnitMeasure.MegaJoule;
				default:
					return ActinometryUnitMeasure.KiloWatt;
			}
		}

		private void Update()
		{
			if (_points.Count == 0) return;
			// Keeps six hours back from the newest point, e.g. newest at 14:00 keeps points from
			// 08:00; older points are dropped from the list for good.
			var endDateTime = _points.Last().Time.AddHours(-6);
			_points = _points.Where(p => p.Time >= endDateTime).ToList();
			int count = _points.Count;

			var newPoints = new Points[count];

			switch (_unitMeasure)
			{
				case ActinometryUnitMeasure.Watt:
					for (int i = 0; i < count; i++)
					{
						newPoints[i] = new Points
						{
							Time = _points[i].Time,
							Radiation = _points[i].Radiation * 1000
						};
					}
					break;
				case ActinometryUnitMeasure.MegaJoule:
					for (int i = 0; i < count; i++)
					{
						newPoints[i] = new Points
						{
							Time = _points[i].Time,
							Radiation = _points[i].Radiation * 3.6
						};
					}
					break;
				default:
					for (int i = 0; i < count; i++)
					{
						newPoints[i] = new Points
						{
							Time = _points[i].Time,
							Radiation = _points[i].Radiation
						};
					}
					break;
			}

			// The chart is cleared first so the converted points replace the old ones rather than
			// adding to them.
			iView.ClearChart();

			for (int i = 0; i < newPoints.Length; i++)
			{
				iView.SetData(newPoints[i].Radiation, newPoints[i].Time);
			}
		}
	}
}
