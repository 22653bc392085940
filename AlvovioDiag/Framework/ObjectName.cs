/*
 * Builds a dotted name for logging from an owner and a function name. The parameterless
 * constructor takes both from the calling method via the stack. The other constructors take an
 * object whose string value or runtime type name stands in for the owner. Name joins owner and
 * function with ".", while FunctionName and NameSpace cut text at its last dot.
 * AppendToFunctionName grows the function part in place, which changes Name and FunctionName but
 * not NameSpace.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;
using System.Text;

namespace Alvovio.Diag.Framework
{
    [System.ComponentModel.TypeConverterAttribute(typeof(ObjectNameConverter)), Alvovio.Diag.TESTED()]
    public class ObjectName
    {
        private object _ObjectForNameSpace = null;
        private string _FunctionName = null;

        [Alvovio.Diag.TESTED()] 
        public string Name
        {
            get
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                // The owner text falls back to GetObjectName when _ObjectStrName is empty; with no
                // owner and no function the result is "".
                if (string.IsNullOrEmpty(_ObjectStrName))
                {
                    builder.Append(this.GetObjectName());
                }
                else
                {
                    builder.Append(_ObjectStrName);
                }
                if (!string.IsNullOrEmpty(_FunctionName))
                {
                    if (builder.Length > 0)
                    {
                        builder.Append(".");
                    }
                    builder.Append(_FunctionName);

                }
                return builder.ToString();
            }
        }

        public string FunctionName
        {
            get
            {
                // Example: "Sd.Parser.Run" gives "Run", and after AppendToFunctionName("Step") it
                // gives "Step".
                string[] objNameWithoutObject = this.Name.Split(new char[] { '.' });
                if (objNameWithoutObject.Length > 0)
                    return objNameWithoutObject[objNameWithoutObject.Length - 1];
                else
                {
                    return objNameWithoutObject[0];
                }
            }
        }

        [Alvovio.Diag.TESTED()]
        public string NameSpace
        {
            get
            {
                // Ignores the function part: an instance created without arguments inside type
                // "A.B.C" gives "A.B", and an owner with no dot is returned whole.
                string objName = this.GetObjectName();
                int functionNameStart = objName.LastIndexOf(".");
                if (functionNameStart != -1)
                {
                    return objName.Substring(0, functionNameStart);
                }
                else
                {
                    return objName;
                }
            }
        }

        private string _ObjectStrName = string.Empty;

        public ObjectName()
        {
            // Frame 1 is the method that called this constructor, so the recorded type and method
            // are the caller's.
            StackFrame frame = new StackFrame(1);
            MethodBase method = frame.GetMethod();
            this._ObjectStrName = method.ReflectedType.FullName;
            this._FunctionName = method.Name;
        }

        public ObjectName(object objectForNameSpace)
        {
            _ObjectForNameSpace = objectForNameSpace;
            _ObjectStrName = string.Empty;
            _FunctionName = string.Empty;
        }

        [System.Obsolete("use ObjectName()")]
        public ObjectName(string functionName)
            : this(null, functionName)
        { 
        }

        [System.Obsolete("use ObjectName()")]
        public ObjectName(object objectForName, string functionName)
        {
            _ObjectForNameSpace = objectForName;
            _FunctionName = functionName;
            _ObjectStrName = string.Empty;
        }

        public ObjectName Clone()
        {
            // The stack walk in this call records Clone itself, but every field is overwritten
            // right after.
            ObjectName cloned = new ObjectName();
            cloned._ObjectStrName = _ObjectStrName;
            cloned._ObjectForNameSpace = _ObjectForNameSpace;
            cloned._FunctionName = _FunctionName;
            return cloned;
        }

        //Use carefully! Operation is not thread safe
        public void AppendToFunctionName(string text)
        {
            // Example: "Run" followed by "Step" gives "Run.Step"; an empty function name is
            // replaced by the text alone.
            if (string.IsNullOrEmpty(this._FunctionName))
            {
                this._FunctionName = text;
                return;
            }
            this._FunctionName = this._FunctionName + "." + text;
        }

        public override string ToString()
        {
            return this.Name;
        }

        private string GetObjectName()
        {
            // An owner object wins over _ObjectStrName; a string owner supplies its own text, and
            // any other owner gives its full type name.
            if (null != _ObjectForNameSpace)
            {
                if (_ObjectForNameSpace.GetType().Equals(typeof(string)))
                {
                    return _ObjectForNameSpace.ToString();
                }
                else
                {
                    return _ObjectForNameSpace.GetType().ToString();
                }
            }
            if (!string.IsNullOrEmpty(this._ObjectStrName))
            {
                return this._ObjectStrName;
            }
            return string.Empty;
        }
    }
}
