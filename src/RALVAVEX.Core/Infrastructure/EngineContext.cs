/*
 * Keeps the built service provider in a static slot so code without constructor injection can
 * resolve services. Current stays null until the application assigns it, and Resolve gives null
 * for unregistered types through GetService.
 */
using Microsoft.Extensions.DependencyInjection;

namespace RALVAVEX.Core.Infrastructure
{
    /// <summary>
    /// 引擎上下文：持有应用程序的服务容器，供无法注入的地方解析服务
    /// </summary>
    public class EngineContext
    {
        private readonly IServiceProvider _serviceProvider;

        public EngineContext(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// 当前引擎，应用程序构建服务容器后设置
        /// </summary>
        public static EngineContext Current { get; set; }

        /// <summary>
        /// 解析服务，未注册时返回 null
        /// </summary>
        public T Resolve<T>() where T : class
        {
            return _serviceProvider.GetService<T>();
        }
    }
}
