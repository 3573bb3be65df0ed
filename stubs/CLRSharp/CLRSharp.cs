// Stand-in for the L# interpreter (CLRSharp): instead of interpreting IL, a script module is loaded
// as an assembly and run through reflection. Types and methods are wrapped in ICLRType/IMethod,
// ThreadContext keeps the script call stack for Dump, and cross-binds turn a script object
// (wrapped in CLRSharp_Instance) into a native interface proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace CLRSharp
{
    public interface ICLRSharp_Logger
    {
        void Log(string str);
        void Log_Error(string str);
        void Log_Warning(string str);
    }

    /// <summary>Binds a native interface or class so script objects can be used through it.</summary>
    public interface ICrossBind
    {
        Type Type { get; }
        object CreateBind(CLRSharp_Instance inst);
    }

    public interface ICLRType
    {
        Type TypeForSystem { get; }
        /// <summary>A null list matches by name only; otherwise parameter types must match exactly.</summary>
        IMethod GetMethod(string name, MethodParamList param);
        string[] GetMethodNames();
    }

    public interface IMethod
    {
        object Invoke(ThreadContext context, object _this, object[] args);
    }

    public class MethodParamList : List<ICLRType>
    {
        public static MethodParamList Make(params ICLRType[] types)
        {
            MethodParamList list = new MethodParamList();
            list.AddRange(types);
            return list;
        }

        public static MethodParamList constEmpty()
        {
            return new MethodParamList();
        }
    }

    /// <summary>A script object together with its script type.</summary>
    public class CLRSharp_Instance
    {
        public readonly ICLRType type;
        public readonly object instance;

        public CLRSharp_Instance(ICLRType type, object instance)
        {
            this.type = type;
            this.instance = instance;
        }
    }

    public class CLRSharp_Environment
    {
        readonly ICLRSharp_Logger logger;
        readonly List<Assembly> modules = new List<Assembly>();
        readonly Dictionary<Type, ICLRType> types = new Dictionary<Type, ICLRType>();
        readonly Dictionary<Type, ICrossBind> crossBinds = new Dictionary<Type, ICrossBind>();

        public CLRSharp_Environment(ICLRSharp_Logger logger)
        {
            this.logger = logger;
        }

        /// <summary>Loads the module from the DLL bytes; the symbol stream and loader are not used.</summary>
        public void LoadModule(Stream dllStream, Stream pdbStream, object debugInfoLoader)
        {
            MemoryStream ms = new MemoryStream();
            dllStream.CopyTo(ms);
            Assembly module = Assembly.Load(ms.ToArray());
            modules.Add(module);
            logger.Log("CLRSharp: loaded module " + module.GetName().Name);
        }

        internal IEnumerable<string> ModuleNames
        {
            get { return modules.Select(m => m.GetName().Name); }
        }

        /// <summary>Finds a type by full name in the loaded modules (first loaded wins), or null.</summary>
        public ICLRType GetType(string fullName)
        {
            foreach (Assembly module in modules)
            {
                Type t = module.GetType(fullName);
                if (t != null)
                {
                    return GetType(t);
                }
            }
            logger.Log_Warning("CLRSharp: type not found " + fullName);
            return null;
        }

        public ICLRType GetType(Type type)
        {
            ICLRType clrType;
            if (!types.TryGetValue(type, out clrType))
            {
                clrType = new ReflectionType(type);
                types[type] = clrType;
            }
            return clrType;
        }

        /// <summary>Keeps one bind per bound type; a later bind for the same type replaces it.</summary>
        public void RegCrossBind(ICrossBind bind)
        {
            crossBinds[bind.Type] = bind;
        }

        /// <summary>
        /// Stand-in only: wraps a script object in a CLRSharp_Instance and returns the proxy made by
        /// the cross-bind registered for boundType, as the interpreter does when a script object
        /// crosses into native code. Null when no bind is registered for boundType.
        /// </summary>
        public object CreateBind(object scriptObject, Type boundType)
        {
            ICrossBind bind;
            if (scriptObject == null || !crossBinds.TryGetValue(boundType, out bind))
            {
                return null;
            }
            ThreadContext previous = ThreadContext.activeContext;
            if (previous == null || previous.environment != this)
            {
                ThreadContext.activeContext = new ThreadContext(this);
            }
            try
            {
                return bind.CreateBind(new CLRSharp_Instance(GetType(scriptObject.GetType()), scriptObject));
            }
            finally
            {
                ThreadContext.activeContext = previous ?? ThreadContext.activeContext;
            }
        }
    }

    /// <summary>Script execution state: the stack of script methods being run and the last error.</summary>
    public class ThreadContext
    {
        /// <summary>The context of the script code running now (the last one created or invoked).</summary>
        public static ThreadContext activeContext { get; internal set; }

        public readonly CLRSharp_Environment environment;
        internal readonly List<string> callStack = new List<string>();
        internal string lastError;

        public ThreadContext(CLRSharp_Environment env)
        {
            environment = env;
            activeContext = this;
        }

        public string Dump()
        {
            return "L# ThreadContext\n  modules: " + string.Join(", ", environment.ModuleNames)
                + "\n  call stack: " + (callStack.Count > 0 ? string.Join(" > ", callStack) : "(empty)")
                + "\n  last error: " + (lastError ?? "(none)");
        }
    }

    class ReflectionType : ICLRType
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        readonly Type type;

        public ReflectionType(Type type)
        {
            this.type = type;
        }

        public Type TypeForSystem
        {
            get { return type; }
        }

        public IMethod GetMethod(string name, MethodParamList param)
        {
            foreach (MethodInfo m in Methods())
            {
                if (m.Name != name)
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                if (param == null || (ps.Length == param.Count
                    && ps.Select(p => p.ParameterType).SequenceEqual(param.Select(p => p.TypeForSystem))))
                {
                    return new ReflectionMethod(m);
                }
            }
            return null;
        }

        public string[] GetMethodNames()
        {
            return Methods().Select(m => m.Name).Distinct().ToArray();
        }

        IEnumerable<MethodInfo> Methods()
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(All | BindingFlags.DeclaredOnly))
                {
                    yield return m;
                }
            }
        }
    }

    class ReflectionMethod : IMethod
    {
        readonly MethodInfo method;

        public ReflectionMethod(MethodInfo method)
        {
            this.method = method;
        }

        /// <summary>
        /// _this may be the script object or its CLRSharp_Instance. An exception from the script
        /// is recorded in the context and rethrown as itself.
        /// </summary>
        public object Invoke(ThreadContext context, object _this, object[] args)
        {
            CLRSharp_Instance inst = _this as CLRSharp_Instance;
            object target = method.IsStatic ? null : (inst != null ? inst.instance : _this);
            string frame = method.DeclaringType.FullName + "." + method.Name;
            ThreadContext previous = ThreadContext.activeContext;
            if (context != null)
            {
                ThreadContext.activeContext = context;
                context.callStack.Add(frame);
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                if (context != null)
                {
                    context.lastError = frame + ": " + e.InnerException.GetType().Name + ": " + e.InnerException.Message;
                }
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally
            {
                if (context != null)
                {
                    context.callStack.RemoveAt(context.callStack.Count - 1);
                    ThreadContext.activeContext = previous ?? context;
                }
            }
        }
    }
}
