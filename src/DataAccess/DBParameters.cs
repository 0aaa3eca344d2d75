using System.Collections;
using System.Collections.Generic;

namespace Bralerio.Shared.DataAccess
{
    /// <summary>
    /// A named value handed to a lookup
    /// </summary>
    public class DBParameter
    {
        /// <summary>Constructor</summary>
        public DBParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>Name of the parameter</summary>
        public string Name { get; private set; }

        /// <summary>Value of the parameter</summary>
        public object Value { get; set; }
    }

    /// <summary>
    /// The parameters of a lookup, in the order they are added
    /// </summary>
    public class DBParameters : IEnumerable
    {
        private List<DBParameter> parameters = new List<DBParameter>();

        /// <summary>Number of parameters</summary>
        public int Count
        {
            get { return parameters.Count; }
        }

        /// <summary>Adds a named value</summary>
        public void Add(string name, object value)
        {
            parameters.Add(new DBParameter(name, value));
        }

        /// <summary>The parameter at the given position</summary>
        public DBParameter Item(int index)
        {
            return parameters[index];
        }

        /// <summary>The parameter of the given name, or null</summary>
        public DBParameter Item(string name)
        {
            return parameters.Find(parameter => parameter.Name == name);
        }

        /// <summary>Enumerates the parameters in order</summary>
        public IEnumerator GetEnumerator()
        {
            return parameters.GetEnumerator();
        }
    }
}
