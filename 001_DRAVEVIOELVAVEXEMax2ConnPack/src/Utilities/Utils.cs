using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities
{
    internal static class Utils
    {
        #region Conversions

        public static T ConvertTo<T>(this object value, IFormatProvider provider = null, NoValueBehavior noValueBehavior = NoValueBehavior.Throw)
        {
            if (noValueBehavior == NoValueBehavior.ReturnNull && !CanHaveNullValue<T>())
            {
                throw new ArgumentException("Cannot return null for a non-nullable value return type.", nameof(noValueBehavior));
            }

            return (T)ConvertTo(value, typeof(T), provider, noValueBehavior);
        }

        public static object ConvertTo(this object value, Type type, IFormatProvider provider = null, NoValueBehavior noValueBehavior = NoValueBehavior.Throw)
        {
            bool possiblyNull = type.CanHaveNullValue();

            if (value == null)
            {
                return _convertNullValue(type, noValueBehavior, possiblyNull);
            }

            type = type.StripNullable();
            try
            {
                if (type.IsEnum)
                {
                    return _convertEnum(value, type);
                }

                if (value is string && type == typeof(bool))
                {
                    // bool.TryParse() accepts a limited set of case-insensitive strings: Convert.ToBoolean() would also accepts a digit
                    bool result;
                    return bool.TryParse(value as string, out result) ? result : (long.Parse(value as string, provider) != 0);
                }

                return Convert.ChangeType(value, type, provider);
            }
            catch (Exception) when (possiblyNull)
            {
                return null;
            }
        }

        private static object _convertEnum(object value, Type type)
        {
            return value.GetType() == type
                ? value
                : (value is string)
                    ? Enum.Parse(type, value as string, true)
                    : Enum.ToObject(type, value);
        }

        private static object _convertNullValue(Type type, NoValueBehavior noValueBehavior, bool possiblyNull)
        {
            if (possiblyNull)
            {
                return null;
            }

            switch (noValueBehavior)
            {
                case NoValueBehavior.Throw:
                    throw new InvalidCastException("Cannot cast null to a non-nullable value type.");
                case NoValueBehavior.ReturnNull:
                    return null;
                case NoValueBehavior.ReturnDefault:
                    return Activator.CreateInstance(type);
                default:
                    System.Diagnostics.Debug.Assert(false, $"We should not be here: '{noValueBehavior}'");
                    throw new ArgumentOutOfRangeException(nameof(noValueBehavior));
            }
        }

        #endregion

        #region Dictionaries

        public static TValue GetOrValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> makeDefaultValue)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : makeDefaultValue();
        }

        public static TValue GetOrValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> makeDefaultValue)
        {
            return dictionary.GetOrValue(key, () => makeDefaultValue(key));
        }

        public static TValue GetOrValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            return dictionary.GetOrValue(key, () => defaultValue);
        }

        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.GetOrValue(key, () => default(TValue));
        }

        public static TValue GetOrNew<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : new()
        {
            return dictionary.GetOrValue(key, () => new TValue());
        }

        public static TValue GetOrAddValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> makeDefaultValue)
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                dictionary[key] = value = makeDefaultValue();
            }

            return value;
        }

        public static TValue GetOrAddValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> makeDefaultValue)
        {
            return dictionary.GetOrAddValue(key, () => makeDefaultValue(key));
        }

        public static TValue GetOrAddValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            return dictionary.GetOrAddValue(key, () => defaultValue);
        }

        public static TValue GetOrAddDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.GetOrAddValue(key, () => default(TValue));
        }

        public static TValue GetOrAddNew<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : new()
        {
            return dictionary.GetOrAddValue(key, () => new TValue());
        }

        public static Dictionary<TKey, TValue> Merge<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Dictionary<TKey, TValue> another)
        {
            // A key in both takes the value from another.
            return dictionary.Concat(another)
                .GroupBy(kvp => kvp.Key, dictionary.Comparer)
                .ToDictionary(group => group.Key, group => group.Last().Value, dictionary.Comparer);
        }

        #endregion

        #region Enumerations

        // cf. the similar functionality of Enumerable.Zip()
        public static IEnumerable<TResult> ZipAll<TFirst, TSecond, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> resultSelector)
        {
            using (var e1 = first.GetEnumerator())
            using (var e2 = second.GetEnumerator())
            {
                while (true)
                {
                    bool valid1 = e1.MoveNext(), valid2 = e2.MoveNext();
                    if (!valid1 || !valid2)
                    {
                        if (valid1 != valid2)
                        {
                            // mismatched lengths
                            throw new InvalidOperationException("Sequences with different lengths passed to ZipAll.");
                        }

                        break;
                    }

                    yield return resultSelector(e1.Current, e2.Current);
                }
            }
        }

        public static IEnumerable<Tuple<TFirst, TSecond>> ZipAll<TFirst, TSecond>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second)
        {
            return first.ZipAll(second, Tuple.Create);
        }

        // cf. the Python enumerate() function
        public static IEnumerable<KeyValuePair<int, T>> Index<T>(this IEnumerable<T> sequence)
        {
            return sequence.Select((e, i) => MakeKeyValuePair(i, e));
        }

        public static void ForEach<T>(this IEnumerable<T> sequence, Action<T> action)
        {
            foreach (var element in sequence)
            {
                action(element);
            }
        }

        public static void ForEach<T>(this IEnumerable<T> sequence, Action<T, int> action)
        {
            sequence.Index().ForEach(e => action(e.Value, e.Key));
        }

        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> sequence) where T : class
        {
            return sequence.Where(e => e != null);
        }

        public static IEnumerable<T> Append<T>(this IEnumerable<T> sequence, T element)
        {
            foreach (var e in sequence)
            {
                yield return e;
            }

            yield return element;
        }

        public static IEnumerable<T> Append<T>(this T element, IEnumerable<T> sequence)
        {
            yield return element;

            foreach (var e in sequence)
            {
                yield return e;
            }
        }

        public static bool IsEmpty(this IEnumerable sequence)
        {
            var se = sequence.GetEnumerator();
            try
            {
                return !se.MoveNext();
            }
            finally
            {
                (se as IDisposable)?.Dispose();
            }
        }

        public static bool IsEmpty<T>(this IEnumerable<T> sequence)
        {
            var collection = sequence as ICollection<T>;
            return collection != null
                ? collection.IsEmpty()
                : !sequence.Any();
        }

        public static bool IsEmpty<T>(this ICollection<T> collection)
        {
            return collection.Count == 0;
        }

        public static bool IsNullOrEmpty(this IEnumerable sequence)
        {
            return sequence == null || sequence.IsEmpty();
        }

        public static T NullIfEmpty<T>(this T sequence) where T : class, IEnumerable
        {
            return sequence.IsNullOrEmpty() ? null : sequence;
        }

        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
        {
            return new HashSet<T>(source);
        }

        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer)
        {
            return new HashSet<T>(source, comparer);
        }

        // Source: https://code.google.com/p/morelinq/wiki/OperatorsOverview (MoreLinq)
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            ThrowIfNull(keySelector, nameof(keySelector));
            ThrowIfNull(source, nameof(source));

            var keys = new HashSet<TKey>();
            foreach (var element in source)
            {
                var key = keySelector(element);
                if (keys.Contains(key))
                {
                    continue;
                }

                keys.Add(key);
                yield return element;
            }
        }

        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        public static IEnumerable<T> ToEnumerable<T>(params T[] items)
        {
            return items;
        }

        public static IEnumerable<object> ToEnumerable(params object[] items)
        {
            return items;
        }

        public static bool ScrambledEquals<T>(this IEnumerable<T> first, IEnumerable<T> second, IEqualityComparer<T> comparer = null)
        {
            ThrowIfNull(first, nameof(first));
            ThrowIfNull(second, nameof(second));

            var dict = new Dictionary<T, int>(comparer ?? EqualityComparer<T>.Default);
            foreach (var item in first)
            {
                if (!dict.ContainsKey(item))
                {
                    dict.Add(item, 1);
                }
                else
                {
                    dict[item]++;
                }
            }

            foreach (var item in second)
            {
                if (dict.ContainsKey(item))
                {
                    dict[item]--;
                }
                else
                {
                    return false;
                }
            }

            return dict.Values.All(c => c == 0);
        }

        #endregion

        #region Exceptions

        private static T _makeException<T>(params object[] args) where T : Exception
        {
            return (T)Activator.CreateInstance(typeof(T), args);
        }

        public static T Make<T>(string format, params object[] args) where T : Exception
        {
            var message = SafeFormat(format, args);
            return _makeException<T>(message);
        }

        public static T Make<T>(Exception innerEx, string format, params object[] args) where T : Exception
        {
            var message = SafeFormat(format, args);
            return _makeException<T>(message, innerEx);
        }

        #endregion

        #region Exceptions by conditions

        public static void ThrowIfNull<T>(this T obj) where T : class
        {
            if (obj == null)
            {
                throw new ArgumentNullException();
            }
        }

        public static void ThrowIfNull<T>(this T obj, string name) where T : class
        {
            if (obj == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void ThrowIfNullOrEmpty(string obj)
        {
            if (string.IsNullOrEmpty(obj))
            {
                throw new ArgumentNullException();
            }
        }

        public static void ThrowIfNullOrEmpty(string obj, string name)
        {
            if (string.IsNullOrEmpty(obj))
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void ThrowIfAnyNull<T>(IEnumerable<T> sequence) where T : class
        {
            ThrowIfAny<T, ArgumentNullException>(sequence, item => item == null);
        }

        public static void ThrowIfAny<T, TException>(IEnumerable<T> sequence, Func<T, bool> predicate)
            where T : class where TException : Exception
        {
            ThrowIfNull(sequence);
            ThrowIfNull(predicate);

            if (sequence.Any(predicate))
            {
                throw _makeException<TException>();
            }
        }

        #endregion

        #region Logging

        [Conditional("TRACE")]
        public static void Trace(string format, params object[] args)
        {
            ThrowIfNull(format);
            ThrowIfAnyNull(args);

            _traceImpl(format, args);
        }

        [Conditional("TRACE")]
        public static void Trace(Exception ex, string format, params object[] args)
        {
            ThrowIfNull(format);
            ThrowIfAnyNull(args);

            if (ex == null)
            {
                _traceImpl(format, args);
                return;
            }

            _traceImpl($"{SafeFormat(format, args)} {ex}");
        }

        [Conditional("TRACE")]
        private static void _traceImpl(string format, params object[] args)
        {
#if !PCM_900
            System.Diagnostics.Trace.WriteLine(_makeDiagnosticsMessage(SafeFormat(format, args)));
#endif
        }

        [Conditional("DEBUG")]
        public static void Debug(string format, params object[] args)
        {
            ThrowIfNull(format);
            ThrowIfAnyNull(args);

            _debugImpl(format, args);
        }

        [Conditional("DEBUG")]
        public static void Debug(Exception ex, string format, params object[] args)
        {
            ThrowIfNull(format);
            ThrowIfAnyNull(args);

            if (ex != null)
            {
                var message = $"{SafeFormat(format, args)} {ex}";
            }
        }

        [Conditional("DEBUG")]
        private static void _debugImpl(string format, params object[] args)
        {
            var message = _makeDiagnosticsMessage(SafeFormat(format, args));
        }

        [Conditional("DEBUG")]
        public static void Debug(MethodBase method)
        {
            ThrowIfNull(method);

            var className = method.DeclaringType == null ? method.Name : $"{method.DeclaringType.Name}.{method.Name}";
            var @params = $"({string.Join(", ", method.GetParameters().Select(p => p.ToString()))})";
            var message = $"{className}{@params}";
        }

        private static string _makeDiagnosticsMessage(string message)
        {
            return $"Example: {message}";
        }

        #endregion

        public static KeyValuePair<TKey, TValue> MakeKeyValuePair<TKey, TValue>(TKey key, TValue value)
        {
            return new KeyValuePair<TKey, TValue>(key, value);
        }

        public static Func<T, TResult> Memoize<T, TResult>(this Func<T, TResult> func)
        {
            var cache = new Dictionary<T, TResult>();
            return arg => cache.GetOrAddValue(arg, func);
        }

        public static bool IsValidIPAddress(string ip)
        {
            // Source: http://stackoverflow.com/a/11412956
            System.Net.IPAddress address;
            return !string.IsNullOrEmpty(ip) && System.Net.IPAddress.TryParse(ip, out address);
        }

        public static bool IsDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            try
            {
                var attributes = File.GetAttributes(path);
                return attributes.HasFlag(FileAttributes.Directory);
            }
            catch
            {
                return false;
            }
        }

        public static bool CanHaveNullValue<T>()
        {
            return CanHaveNullValue(typeof(T));
        }

        public static bool CanHaveNullValue(this Type type)
        {
            return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        }

        public static Type StripNullable(this Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        public static T? ToNullable<T>(this T value) where T : struct
        {
            return new T?(value);
        }

        public static string ToStringOr(this object value, string nullString)
        {
            return value == null ? nullString : value.ToString();
        }

        public static string ToStringOrEmpty(this object value)
        {
            return value.ToStringOr(string.Empty);
        }

        public static string ToStringOrNull(this object value)
        {
            return value.ToStringOr(NULL_STRING);
        }

        public static string ToStringOrDash(this object value)
        {
            return value.ToStringOr(DASH_STRING);
        }

        public static string NullString { get { return NULL_STRING; } }
        private const string NULL_STRING = "null";

        private const string DASH_STRING = "—"; // U+2014 EM DASH

        public static string SafeFormat(string format, params object[] args)
        {
            ThrowIfNull(format);
            ThrowIfAnyNull(args);

            if (args.IsEmpty())
            {
                // not using string.Format() at all because format may contain curly braces
                return format;
            }

            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                Debug($"Nuh-uh, invalid format: '{format}'.");
                return format;
            }
        }

        #region Tri-valued bools

        public static bool? TriboolGreater<T>(T x, T y) where T : class
        {
            return _triboolCompare(x, y, +1);
        }

        public static bool? TriboolLess<T>(T x, T y) where T : class
        {
            return _triboolCompare(x, y, -1);
        }

        public static bool? TriboolEqual<T>(T x, T y) where T : class
        {
            return _triboolCompare(x, y, 0);
        }

        private static bool? _triboolCompare<T>(T x, T y, int sign) where T : class
        {
            if (x != null && y != null)
            {
                return (Math.Sign(Comparer<T>.Default.Compare(x, y))).Equals(sign).ToNullable();
            }

            return null;
        }

        #endregion

        private static Task _getPreCanceledTask()
        {
            var tcs = new TaskCompletionSource<object>();
            tcs.TrySetCanceled();
            return tcs.Task;
        }

        private static readonly Lazy<Task> _preCanceledTask = new Lazy<Task>(_getPreCanceledTask);

        private static Task _getPreCompletedTask()
        {
            var tcs = new TaskCompletionSource<object>();
            tcs.TrySetResult(null);
            return tcs.Task;
        }

        private static readonly Lazy<Task> _preCompletedTask = new Lazy<Task>(_getPreCompletedTask);

        // Source: http://blogs.msdn.com/b/pfxteam/archive/2011/11/10/10235834.aspx

        public static Task CreateDelayedTask(int millisecondsDelay, CancellationToken? cancellationToken = null)
        {
            var token = cancellationToken ?? CancellationToken.None;
            if (millisecondsDelay < -1)
            {
                throw new ArgumentOutOfRangeException(nameof(millisecondsDelay));
            }

            if (token.IsCancellationRequested)
            {
                return _preCanceledTask.Value;
            }

            if (millisecondsDelay == 0)
            {
                return _preCompletedTask.Value;
            }

            var tcs = new TaskCompletionSource<object>();
            var ctr = default(CancellationTokenRegistration);
            var timer = new System.Threading.Timer(self =>
            {
                ctr.Dispose();
                ((System.Threading.Timer)self).Dispose();
                tcs.TrySetResult(null);
            });

            if (token.CanBeCanceled)
            {
                ctr = token.Register(() =>
                {
                    timer.Dispose();
                    tcs.TrySetCanceled();
                });
            }

            timer.Change(millisecondsDelay, -1);

            return tcs.Task;
        }

        public static Task CreateDelayedTask(TimeSpan delay, CancellationToken? cancellationToken = null)
        {
            var milliseconds = delay.TotalMilliseconds;
            return CreateDelayedTask(milliseconds < -1 ? 0 : (int)Math.Min(milliseconds, int.MaxValue), cancellationToken);
        }

        #region Dialogs

        // Source: http://stackoverflow.com/a/2908352

        public static DialogResult ShowDialogSTA(this FileDialog dialog)
        {
            ThrowIfNull(dialog, nameof(dialog));

            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                return dialog.ShowDialog();
            }

            var dialogState = new DialogState(dialog);
            var thread = new Thread(dialogState.ThreadProcShowDialog);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            return dialogState.Result;
        }

        private class DialogState
        {
            public DialogState(FileDialog dialog)
            {
                Dialog = dialog;
            }

            public DialogResult Result { get; private set; }
            public FileDialog Dialog { get; private set; }

            public void ThreadProcShowDialog()
            {
                Result = Dialog.ShowDialog();
            }
        }

        #endregion

        #region Windows Forms

        public static void ForceHandleCreation(this Form form)
        {
            ThrowIfNull(form, nameof(form));
            if (form.IsHandleCreated)
            {
                return;
            }

            // Source: http://stackoverflow.com/a/2157923
            if (form.Handle == IntPtr.Zero && !form.IsHandleCreated)
            {
                throw Make<Exception>("Handle not created for form '{0}'.", form.Name.ToStringOr("(no name)"));
            }
        }

        public static IEnumerable<T> GetAll<T>(this Control control) where T : Control
        {
            ThrowIfNull(control, nameof(control));

            return TreeUtils.Descendants(control, ctrl => ctrl.Controls.Cast<Control>())
                .OfType<T>();
        }

        #endregion

        #region Serialization/deserialization

        private static XmlSerializer _getXmlSerializer<T>()
        {
            return new XmlSerializer(typeof(T));
        }

        private static DataContractSerializer _getDataContractSerializer<T>()
        {
            return new DataContractSerializer(typeof(T));
        }

        private static bool _isDataContractSupported<T>()
        {
            return Attribute.IsDefined(typeof(T), typeof(DataContractAttribute));
        }

        public static void SerializeToXml<T>(T obj, XmlWriter writer)
        {
            if (_isDataContractSupported<T>())
            {
                _getDataContractSerializer<T>().WriteObject(writer, obj);
            }
            else
            {
                _getXmlSerializer<T>().Serialize(writer, obj);
            }
        }

        public static void SerializeToXml<T>(T obj, string fileName)
        {
            var settings = new XmlWriterSettings { Indent = true };

            // Source: http://msdn.microsoft.com/en-us/library/s3d5csxs%28v=vs.110%29.aspx
            using (var writer = XmlWriter.Create(fileName, settings))
            {
                SerializeToXml(obj, writer);
            }
        }

        public static byte[] SerializeToXml<T>(T obj)
        {
            return Xml2Bytes(writer => SerializeToXml(obj, writer));
        }

        public static XElement SerializeToXElement<T>(T obj)
        {
            var doc = new XDocument();

            using (var writer = doc.CreateWriter())
            {
                SerializeToXml(obj, writer);
            }

            return doc.Root;
        }

        public static T DeserializeFromXml<T>(XmlReader reader)
        {
            return _isDataContractSupported<T>()
                ? (T)_getDataContractSerializer<T>().ReadObject(reader)
                : (T)_getXmlSerializer<T>().Deserialize(reader);
        }

        private static bool _tryDeserializeFromXml<T>(Func<T> func, out T obj)
        {
            try
            {
                obj = func();
                return true;
            }
            catch
            {
                obj = default(T);
                return false;
            }
        }

        public static bool TryDeserializeFromXml<T>(XmlReader reader, out T obj)
        {
            return _tryDeserializeFromXml(() => DeserializeFromXml<T>(reader), out obj);
        }

        public static T DeserializeFromXml<T>(XElement element)
        {
            return DeserializeFromXml<T>(element.CreateReader());
        }

        public static bool TryDeserializeFromXml<T>(XElement element, out T obj)
        {
            return _tryDeserializeFromXml(() => DeserializeFromXml<T>(element), out obj);
        }

        public static T DeserializeFromXml<T>(string fileUri)
        {
            using (var reader = XmlReader.Create(fileUri))
            {
                return DeserializeFromXml<T>(reader);
            }
        }

        public static bool TryDeserializeFromXml<T>(string fileUri, out T obj)
        {
            return _tryDeserializeFromXml(() => DeserializeFromXml<T>(fileUri), out obj);
        }

        public static T DeserializeFromXml<T>(byte[] bytes)
        {
            var retObj = default(T);
            Bytes2Xml(bytes, reader => retObj = DeserializeFromXml<T>(reader));
            return retObj;
        }

        public static bool TryDeserializeFromXml<T>(byte[] bytes, out T obj)
        {
            return _tryDeserializeFromXml(() => DeserializeFromXml<T>(bytes), out obj);
        }

        #endregion

        #region XML processing

        public static byte[] Xml2Bytes(Action<XmlWriter> writeXml)
        {
            using (var stream = new MemoryStream())
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true }))
            {
                writeXml(writer);
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static void Bytes2Xml(byte[] bytes, Action<XmlReader> readXml)
        {
            using (var stream = new MemoryStream(bytes))
            using (var reader = XmlReader.Create(stream))
            {
                readXml(reader);
            }
        }

        public static IEnumerable<XNamespace> GetXmlNamespaces(XDocument doc)
        {
            ThrowIfNull(doc, nameof(doc));
            return doc.Root == null ? Enumerable.Empty<XNamespace>() : GetXmlNamespaces(doc.Root);
        }

        public static IEnumerable<XNamespace> GetXmlNamespaces(XElement element)
        {
            ThrowIfNull(element, nameof(element));
            return element.Attributes()
                   .Where(a => a.IsNamespaceDeclaration)
                   .GroupBy(a => a.Name.Namespace == XNamespace.None ? string.Empty : a.Name.LocalName,
                       // GroupingBy: squash one or possibly more duplicated namespace declarations with the same prefix
                       a => XNamespace.Get(a.Value))
                // If a duplicated namespace declaration differs, the first one wins rather than throwing
                   .Select(g => g.First());
        }

        #endregion
    }
}
