// Stand-in for the Firebase Analytics SDK's event parameter (Firebase.Analytics.Parameter): a name and a string,
// integer or floating-point value.
namespace Firebase.Analytics
{
	public class Parameter
	{
		public string Name;
		public object Value;

		public Parameter(string parameterName, string parameterValue)
		{
			Name = parameterName;
			Value = parameterValue;
		}

		public Parameter(string parameterName, long parameterValue)
		{
			Name = parameterName;
			Value = parameterValue;
		}

		public Parameter(string parameterName, double parameterValue)
		{
			Name = parameterName;
			Value = parameterValue;
		}

		public override string ToString()
		{
			return Name + "=" + Value;
		}
	}
}
