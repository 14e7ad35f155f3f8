/*
 * Keeps a command's parameters in an ordered list and finds them by name with a linear scan that
 * uses case-sensitive ordinal equality. Each Add overload throws when the name is already present,
 * so names added through Add stay distinct as long as they are not renamed later. Access by index
 * throws when the index is out of range. Remove quietly ignores an unknown name or index, and the
 * name indexer returns null for an unknown name.
 */
using System;
using System.Collections.Generic;

namespace BribeRel.Net.PCL.BribeRelClient
{
    /// <summary>
    /// Represents a collection of parameters relevant to a BribeRelCommand.
    /// </summary>
    public class BribeRelParameterCollection
    {
        /// <summary>
        /// Keeps insertion order, which is the order that the index-based members and the
        /// enumerator see.
        /// </summary>
        private List<BribeRelParameter> parameters = new List<BribeRelParameter>();

        /// <summary>
        /// Builds a new parameter from the three values. Unlike the other Add overloads it returns
        /// nothing, so use GetParameter to reach the new parameter.
        /// </summary>
        public void Add(string name, DbType dbType, Object value)
        {
            foreach (BribeRelParameter p in parameters)
            {
                // string.Equals is ordinal and case-sensitive, so @Id and @id count as different
                // names.
                if (p.ParameterName.Equals(name))
                {
                    throw new Exception(name + " : BribeRelParameter name already exists.");
                }
            }

            BribeRelParameter parameter = new BribeRelParameter();
            parameter.ParameterName = name;
            parameter.DbType = dbType;
            parameter.Value = value;
            parameters.Add(parameter);
        }

        /// <summary>
        /// Stores the caller's own object rather than a copy, so later changes to it show up in the
        /// collection; the same object is returned.
        /// </summary>
        public BribeRelParameter Add(BribeRelParameter Parameter)
        {
            foreach (BribeRelParameter p in parameters)
            {
                if (p.ParameterName.Equals(Parameter.ParameterName))
                {
                    throw new Exception(Parameter.ParameterName + " : BribeRelParameter name already exists.");
                }
            }

            parameters.Add(Parameter);

            return Parameter;
        }

        /// <summary>
        /// Adds the specified BribeRelParameter object to the BribeRelParameterCollection, assigning the value of the parameter (and defaulting its type to Unknown).
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <returns>The new BribeRelParameter object.</returns>
        public BribeRelParameter Add(string name, Object value)
        {
            foreach (BribeRelParameter p in parameters)
            {
                if (p.ParameterName.Equals(name))
                {
                    throw new Exception(name + " : BribeRelParameter name already exists.");
                }
            }

            BribeRelParameter parameter = new BribeRelParameter();
            parameter.ParameterName = name;
            parameter.DbType = DbType.Unknown;
            parameter.Value = value;
            parameters.Add(parameter);

            return parameter;
        }

        public void Clear()
        {
            parameters.Clear();
        }

        public int Count()
        {
            return parameters.Count;
        }

        public void Remove(BribeRelParameter Parameter)
        {
            // List.Contains and Remove compare with Equals, which BribeRelParameter does not
            // override, so only that same instance is removed, never a different object with equal
            // values.
            if (parameters.Contains(Parameter))
            {
                parameters.Remove(Parameter);
            }
        }

        public void Remove(int index)
        {
            // An out-of-range index is ignored here, while GetParameter(int) throws for the same
            // index.
            if (index < 0 || index >= parameters.Count)
            {
                return;
            }

            if (parameters[index] != null)
            {
                parameters.RemoveAt(index);
            }
        }

        public void Remove(string name)
        {
            foreach (BribeRelParameter p in parameters)
            {
                if (p.ParameterName.Equals(name))
                {
                    parameters.Remove(p);
                    // Returning at once matters: removing from the list and then continuing the
                    // foreach would make the enumerator throw InvalidOperationException.
                    return;
                }
            }
        }

        public BribeRelParameter this[int index]
        {
            get { return GetParameter(index); }
        }

        /// <summary>
        /// Returns null for an unknown name, while the int indexer throws for a bad index.
        /// </summary>
        public BribeRelParameter this[string PropertyName]
        {
            get { return GetParameter(PropertyName); }
        }

        public BribeRelParameter GetParameter(string name)
        {
            foreach (BribeRelParameter p in parameters)
            {
                if (p.ParameterName.Equals(name))
                {
                    return p;
                }
            }

            return null;
        }

        public BribeRelParameter GetParameter(int index)
        {
            if (index < 0 || index >= parameters.Count)
            {
                throw new Exception("Index was outside the bounds of the parameter collection.");
            }

            if (parameters[index] != null)
            {
                return parameters[index];
            }

            throw new Exception("Parameter was null.");
        }

        /// <summary>
        /// Updates every parameter whose name matches, and does nothing when none matches.
        /// </summary>
        public void SetParameter(string name, Object value)
        {
            foreach (BribeRelParameter p in parameters)
            {
                if (p.ParameterName.Equals(name))
                {
                    p.Value = value;
                }
            }
        }

        public void SetParameter(int index, Object value)
        {
            if (index > parameters.Count)
            {
                throw new Exception("Index was outside the bounds of the parameter collection.");
            }

            if (parameters[index] != null)
            {
                parameters[index].Value = value;
            }
            else
            {
                throw new Exception("Value was null.");
            }
        }

        public void SetParameter(string name, DbType dbType)
        {
            foreach (BribeRelParameter p in parameters)
            {
                if (p.ParameterName.Equals(name))
                {
                    p.DbType = dbType;
                }
            }
        }

        public void SetParameter(int index, DbType dbType)
        {
            if (index > parameters.Count)
            {
                throw new Exception("Value was null.");
            }

            if (parameters[index] != null)
            {
                parameters[index].DbType = dbType;
            }
            else
            {
                throw new Exception("Parameter was null.");
            }
        }

        /// <summary>
        /// A non-generic enumerator is enough for foreach; items are returned as object, in
        /// insertion order.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return parameters.GetEnumerator();
        }
    }
}
