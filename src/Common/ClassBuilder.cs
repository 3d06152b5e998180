/*
 * Singleton factory. It finds, once per interface, a concrete class that implements the interface,
 * then creates a new instance on each request, passing the transfer unit to its constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using ZYUtilTools;

namespace Common
{
    /// <summary>
    /// 数据访问类工厂：取实现接口的数据访问类（每个接口只查找一次实现类）
    /// </summary>
    public class ClassBuilder
    {
        private static readonly ClassBuilder instance = new ClassBuilder();
        private static readonly ConcurrentDictionary<Type, Type> implementations = new ConcurrentDictionary<Type, Type>();

        public static ClassBuilder GetInstance()
        {
            return instance;
        }

        /// <summary>取实现接口T的数据访问类，使用自己的连接</summary>
        public T GetClass<T>()
        {
            return GetClass<T>(null);
        }

        /// <summary>取实现接口T的数据访问类，命令在给定事务单元上执行</summary>
        public T GetClass<T>(ITransfer transfer)
        {
            // Only the interface's own assembly is searched, and the first matching class that
            // GetTypes lists is taken; with no match, First throws InvalidOperationException.
            Type type = implementations.GetOrAdd(typeof(T), contract => contract.Assembly.GetTypes().First(t => t.IsClass && !t.IsAbstract && contract.IsAssignableFrom(t)));
            // The implementation needs a public constructor that accepts one ITransfer argument.
            return (T)Activator.CreateInstance(type, transfer);
        }
    }
}
