/*
 * Stand-in for Windows Installer as the host of managed custom actions (msiexec and its custom
 * action server), which cannot be had here. It calls an action the way Windows Installer does,
 * through the DTF library's CustomActionProxy.InvokeCustomAction with a session handle and a
 * remoting function; that function answers the library's MSI calls (properties, records,
 * messages, run mode) from this session: properties go in, the log and the result come out.
 * A deferred action sees only CustomActionData, as under Windows Installer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Deployment.WindowsInstaller;

namespace WindowsInstaller
{
    public class InstallSession
    {
        // MSI functions by the DTF library's RemoteMsiFunctionId.
        private const int MsiCloseHandle = 1, MsiCreateRecord = 2, MsiFormatRecord = 9, MsiGetMode = 17, MsiGetProperty = 18,
            MsiProcessMessage = 22, MsiRecordGetFieldCount = 25, MsiRecordGetString = 27, MsiRecordSetInteger = 30,
            MsiRecordSetString = 32, MsiSetProperty = 39;
        private const int ScheduledMode = 16, LogEnabledMode = 4, ErrorCallNotImplemented = 120;
        // A request or response field: its VARTYPE, then its value, each pointer-sized.
        private static readonly int FieldSize = 2 * IntPtr.Size;
        private const int VtNull = 1, VtI4 = 3, VtLpwstr = 31;

        private readonly Delegate _invoke;
        private readonly IntPtr _response = Marshal.AllocHGlobal(4 * 2 * IntPtr.Size);
        private readonly Dictionary<int, string[]> _records = new Dictionary<int, string[]>();
        private int _nextHandle = 2;

        public readonly Dictionary<string, string> Properties = new Dictionary<string, string>();

        public readonly List<string> Log = new List<string>();

        /// <summary>Runs the action as deferred: only CustomActionData (and ProductCode, UserSID) can be read.</summary>
        public bool Deferred;

        /// <summary>
        /// A session with the properties "NAME=value|..."; a deferred action gets them as its
        /// CustomActionData.
        /// </summary>
        public InstallSession(string properties, bool deferred = false) : this()
        {
            Deferred = deferred;
            var data = new CustomActionData();
            foreach (string property in properties.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string name = property.Substring(0, property.IndexOf('=')), value = property.Substring(name.Length + 1);
                if (deferred)
                    data[name] = value;
                else
                    this[name] = value;
            }
            if (deferred)
                this["CustomActionData"] = data.ToString();
        }

        public InstallSession()
        {
            // The remoting function must be of the library's own delegate type: Mono hands the very
            // delegate back from its function pointer.
            Type remoteInvoke = typeof(Session).Assembly.GetType("Microsoft.Deployment.WindowsInstaller.MsiRemoteInvoke");
            ParameterExpression[] parameters = remoteInvoke.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            _invoke = Expression.Lambda(remoteInvoke, Expression.Call(Expression.Constant(this), GetType().GetMethod("Invoke", BindingFlags.NonPublic | BindingFlags.Instance),
                Expression.Convert(parameters[0], typeof(int)), parameters[1], parameters[2]), parameters).Compile();
        }

        /// <summary>
        /// Runs an action by its entry point, e.g. "ZenteTix!ZenteTix.CustomActions.ValidatePortRange";
        /// returns Windows Installer's result: 0 success, 1602 user exit, 1603 failure.
        /// </summary>
        public int Run(string entryPoint)
        {
            Type proxy = typeof(Session).Assembly.GetType("Microsoft.Deployment.WindowsInstaller.CustomActionProxy");
            MethodInfo invokeCustomAction = proxy.GetMethod("InvokeCustomAction", new[] { typeof(int), typeof(string), typeof(IntPtr) });
            return (int)invokeCustomAction.Invoke(null, new object[] { 1, entryPoint, Marshal.GetFunctionPointerForDelegate(_invoke) });
        }

        public string this[string property]
        {
            get { string value; return Properties.TryGetValue(property, out value) ? value : ""; }
            set { Properties[property] = value; }
        }

        private void Invoke(int function, IntPtr request, out IntPtr response)
        {
            for (int field = 0; field < 4; field++)
            {
                if (Marshal.ReadInt32(_response, field * FieldSize) == VtLpwstr)
                    Marshal.FreeHGlobal(Marshal.ReadIntPtr(_response, field * FieldSize + IntPtr.Size));
                Marshal.WriteInt32(_response, field * FieldSize, VtNull);
            }
            response = _response;
            int handle = readInt(request, 0);
            switch (function)
            {
                case MsiCloseHandle:
                    _records.Remove(handle);
                    writeInt(0, 0);
                    break;
                case MsiCreateRecord:
                    _records[_nextHandle] = new string[handle + 1];
                    writeInt(0, _nextHandle++);
                    break;
                case MsiGetMode:
                    int mode = readInt(request, 1);
                    writeInt(0, mode == LogEnabledMode || (Deferred && mode == ScheduledMode) ? 1 : 0);
                    break;
                case MsiGetProperty:
                    writeInt(0, 0);
                    writeString(1, this[readString(request, 1)]);
                    break;
                case MsiSetProperty:
                    this[readString(request, 1)] = readString(request, 2) ?? "";
                    writeInt(0, 0);
                    break;
                case MsiRecordGetFieldCount:
                    writeInt(0, _records[handle].Length - 1);
                    break;
                case MsiRecordGetString:
                    writeInt(0, 0);
                    writeString(1, _records[handle][readInt(request, 1)] ?? "");
                    break;
                case MsiRecordSetString:
                    _records[handle][readInt(request, 1)] = readString(request, 2);
                    writeInt(0, 0);
                    break;
                case MsiRecordSetInteger:
                    _records[handle][readInt(request, 1)] = readInt(request, 2).ToString();
                    writeInt(0, 0);
                    break;
                case MsiFormatRecord:
                    writeInt(0, 0);
                    writeString(1, format(_records[readInt(request, 1)]));
                    break;
                case MsiProcessMessage:
                    var kind = (InstallMessage)(readInt(request, 1) & 0x7F000000);
                    Log.Add(kind + ": " + format(_records[readInt(request, 2)]));
                    writeInt(0, 0);
                    break;
                default:
                    Log.Add("stand-in: MSI function " + function + " is not served");
                    writeInt(0, ErrorCallNotImplemented);
                    break;
            }
        }

        /// <summary>Field 0 is the template, its [n] standing for field n; without one the fields are joined.</summary>
        private static string format(string[] record)
        {
            if (string.IsNullOrEmpty(record[0]))
                return string.Join(" ", record.Skip(1).Where(field => field != null));
            return Regex.Replace(record[0], @"\[(\d+)\]", match =>
            {
                int field = int.Parse(match.Groups[1].Value);
                return field < record.Length ? record[field] ?? "" : "";
            });
        }

        private static int readInt(IntPtr buffer, int field)
        {
            return Marshal.ReadInt32(buffer, field * FieldSize + IntPtr.Size);
        }

        private static string readString(IntPtr buffer, int field)
        {
            return Marshal.ReadInt32(buffer, field * FieldSize) == VtLpwstr
                ? Marshal.PtrToStringUni(Marshal.ReadIntPtr(buffer, field * FieldSize + IntPtr.Size)) : null;
        }

        private void writeInt(int field, int value)
        {
            Marshal.WriteInt32(_response, field * FieldSize, VtI4);
            Marshal.WriteInt32(_response, field * FieldSize + IntPtr.Size, value);
        }

        private void writeString(int field, string value)
        {
            Marshal.WriteInt32(_response, field * FieldSize, VtLpwstr);
            Marshal.WriteIntPtr(_response, field * FieldSize + IntPtr.Size, Marshal.StringToHGlobalUni(value));
        }
    }
}
