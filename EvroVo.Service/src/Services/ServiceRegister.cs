/*
 * Binds three domain service interfaces to their implementations in the shared Unity container.
 * Register must run before they are resolved.
 */
using Unity;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;

namespace EvroVo.Service.Services
{
	public static class ServiceRegister
	{
		public static void Register()
		{
			Global.Container.RegisterType<IUcenterService, UCenterService>();
			Global.Container.RegisterType<IDianjingService, DianjingService>();
			Global.Container.RegisterType<IBookReportService, BookReportService>();
		}
	}
}
