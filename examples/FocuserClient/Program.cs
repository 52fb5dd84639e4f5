// The client program's part: each argument is one call on a Focuser, in order.
//   Name         reads a property, or calls a method with no arguments
//   Name=value   sets a property
//   Name=a,b     calls a method with those arguments
//   2:Name...    the same on a second client, which shares the device with the first
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ASCOM.WeldaZo;

namespace FocuserClient
{
    class Program
    {
        static void Main(string[] args)
        {
            var clients = new Dictionary<string, Focuser>();
            foreach (string arg in args)
            {
                string client = arg.StartsWith("2:") ? "2" : "1";
                string call = client == "2" ? arg.Substring(2) : arg;
                if (!clients.ContainsKey(client))
                    clients[client] = new Focuser();
                try
                {
                    Console.WriteLine(arg + " -> " + Call(clients[client], call));
                }
                catch (Exception ex)
                {
                    if (ex is TargetInvocationException)
                        ex = ex.InnerException;
                    Console.WriteLine(arg + " -> " + ex.GetType().FullName + ": " + ex.Message);
                }
            }
        }

        static object Call(Focuser focuser, string call)
        {
            string[] parts = call.Split(new[] { '=' }, 2);
            PropertyInfo property = typeof(Focuser).GetProperty(parts[0]);
            if (property != null && parts.Length == 1)
            {
                object value = property.GetValue(focuser);
                return value is ArrayList ? string.Join(", ", ((ArrayList)value).ToArray()) : value;
            }
            if (property != null)
            {
                property.SetValue(focuser, Convert.ChangeType(parts[1], property.PropertyType, CultureInfo.InvariantCulture));
                return "set";
            }
            string[] arguments = parts.Length == 1 ? new string[0] : parts[1].Split(',');
            MethodInfo method = typeof(Focuser).GetMethods().First(m => m.Name == parts[0] && m.GetParameters().Length == arguments.Length);
            object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(arguments[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            object result = method.Invoke(focuser, values);
            return method.ReturnType == typeof(void) ? "done" : result;
        }
    }
}
