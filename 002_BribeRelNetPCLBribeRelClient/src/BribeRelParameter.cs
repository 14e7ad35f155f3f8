using System;

namespace BribeRel.Net.PCL.BribeRelClient
{
    /// <summary>
    /// Represents a parameter to a Command object.
    /// </summary>
    public class BribeRelParameter
    {
        private string paramName;
        private DbType paramType;
        private object paramValue;
        private bool isNullable;

        /// <summary>
        /// Gets or sets the name of the BribeRelParameter.
        /// </summary>
        public string ParameterName
        {
            get { return paramName; }
            set { paramName = value; }
        }

        /// <summary>
        /// Gets or sets the DbType of the BribeRelParameter.
        /// </summary>
        public DbType DbType
        {
            get { return paramType; }
            set { paramType = value; }
        }

        /// <summary>
        /// Gets or sets the value of the BribeRelParameter.
        /// </summary>
        public Object Value
        {
            get { return paramValue; }
            set { paramValue = value; }
        }

        public BribeRelParameter()
        {
            // New parameters start with Unknown type and accept null values.
            paramType = DbType.Unknown;
            isNullable = true;
        }

        public BribeRelParameter(string parameterName, DbType dbType)
        {
            paramName = parameterName;
            paramType = dbType;
            isNullable = true;
        }

        public BribeRelParameter(string parameterName, Object value)
        {
            paramName = parameterName;
            paramType = DbType.Unknown;
            paramValue = value;
            isNullable = true;
        }

        public BribeRelParameter(string parameterName, DbType dbType, Object value)
        {
            paramName = parameterName;
            paramType = dbType;
            paramValue = value;
            isNullable = true;
        }
    }
}
