/*
 * One output record of the converter: DataItem holds the timing and addressing fields every parser
 * fills, PyroItem adds descriptive fields, and Write emits a record as one JSON object line with
 * an optional trailing comma so a caller can build a JSON array.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Converter
{
	class PyroItem : DataItem
	{
		public PyroItem(int action, int chanel, int delay, int id, int position, int time, int type, string name, double size, int quantity, string angle) :
			base(action, chanel, delay, id, position, time, type)
		{
			this.name = name;
			this.size = size;
			this.quantity = quantity;
			this.angle = angle;
		}
		public override string GetJson()
		{
			return JsonConvert.SerializeObject(this);
		}
		/// <summary>
		/// These Order values interleave with those in DataItem, so a serialized PyroItem lists its
		/// keys as action, angle, between, ch, delay, freeze, id, name, position, quantity, size,
		/// time, type.
		/// </summary>
		[JsonProperty(Order = 2)]
		public string angle;
		[JsonProperty(Order = 8)]
		public string name;
		[JsonProperty(Order = 10)]
		public int quantity;
		[JsonProperty(Order = 11)]
		public double size;
	}

	class DataItem
	{
		public DataItem(int action, int chanel, int delay, int id, int position, int time, int type)
		{
			this.action = action;
			ch = chanel;
			this.delay = delay;
			this.id = id;
			this.position = position;
			this.time = time;
			this.type = type;
		}

		[JsonProperty(Order = 1)]
		public int action;
		[JsonProperty(Order = 3)]
		public int between;
		[JsonProperty(Order = 4)]
		public int ch;
		[JsonProperty(Order = 5)]
		public int delay;
		[JsonProperty(Order = 6)]
		public bool freeze;
		[JsonProperty(Order = 7)]
		public int id;
		[JsonProperty(Order = 9)]
		public int position;
		[JsonProperty(Order = 12)]
		public int time;
		[JsonProperty(Order = 13)]
		public int type;
		public void Write(System.IO.TextWriter writer, bool add_comma)
		{
			writer.WriteLine(GetJson() + (add_comma ? "," : ""));
		}
		public virtual string GetJson()
		{
			return JsonConvert.SerializeObject(this);
		}
	}
}
