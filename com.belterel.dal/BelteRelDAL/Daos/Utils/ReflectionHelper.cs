/*
 * Resolves types by name, and methods by type name plus method name, through reflection, and
 * caches both in static dictionaries shared by all threads. The lock is held only to read or
 * insert, so the reflection call runs outside it, and two threads may resolve the same name at
 * once. AddSafe keeps whichever entry was stored first and returns it to both. Failed lookups
 * throw and are not cached.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NLog;

namespace com.belterel.dal.BelteRelDAL.Daos.Utils
{
    static class ReflectionHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        private static Dictionary< String, Type> typeHolder= new Dictionary<string, Type>();
        private static Dictionary< String, MethodInfo > methodHolder= new Dictionary<string, MethodInfo>();


        private static readonly object _lockType = new object();

        /// <summary>
        /// Type.GetType without an assembly-qualified name only searches the calling assembly and
        /// the core library, so other types need their assembly in fullName.
        /// </summary>
        internal static Type ResolveType(String fullName)
        {
           Type outType;
            lock (_lockType)
            {
                if ( typeHolder.TryGetValue(fullName, out outType))
                {
                    return outType;
                }
            }
            var t = Type.GetType(fullName);

            if ( t==null )
            {
                throw   new Exception(String.Format("ReflectionHelper: class could not be found : {0}",fullName ));
            }

            return AddSafe(fullName,t); 
        }

        /// <summary>
        /// ResolveType runs first, so an unknown type throws before the method cache is checked.
        /// The cache key is "fullName:method" and ignores flags, so a method cached under one flags
        /// set is returned for any other. The default flags find only static methods, both public
        /// and non-public.
        /// </summary>
        internal static MethodInfo ResolveMethod(String fullName, String method, BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
        {
            Type type = ResolveType(fullName);

            string key = fullName + ":" + method;

            MethodInfo outMethod;
            lock (_lockType)
            {
                if (methodHolder.TryGetValue(key, out outMethod))
                {
                    return outMethod;
                }
            }

            var methodInfo = type.GetMethod(method, flags);

            if ( methodInfo == null  )
            {
                throw   new Exception(String.Format("ReflectionHelper: method could not be found : {0}:{1}",fullName, method ));
            }

            return AddSafe(key, methodInfo);
        }


        /// <summary>
        /// When an entry already exists, it returns the stored instance instead of the one just
        /// resolved, so all callers share one object per name.
        /// </summary>
        private static Type AddSafe(String name, Type t)
        {
            lock (_lockType)
            {
                Type currentType;
                if (typeHolder.TryGetValue(name, out currentType))
                {
                    return currentType;
                }
                try
                {
                    typeHolder.Add(name, t);
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex);
                }
                
            }
            return t;
        }

        private static MethodInfo AddSafe(String key, MethodInfo methodInfo)
        {
            lock (_lockType)
            {
                MethodInfo currentMethod;
                if (methodHolder.TryGetValue(key, out currentMethod))
                {
                    return currentMethod;
                }

                try
                {
                    methodHolder.Add(key, methodInfo);
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex);
                }
                
            }

            return methodInfo;
        }
    }
}
