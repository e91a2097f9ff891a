/*
 * Performs startup for the domain layer. It registers background event subscriptions, then
 * configures the global AutoMapper mappings between server DTOs, settings objects, editing models
 * and undo snapshots, and finally starts the PV and error-code managers. Init calls the static
 * Mapper.Initialize, so it must run before any Mapper.Map call that relies on these maps.
 */
using AutoMapper;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Models.Undo;

namespace EvroVo.Domain {
    /// <summary>
    /// 联盟域模块
    /// </summary>
    public class DomainModule {
        public static void Init() {
            BackGroundWorkManager.Instance.RegisterEventSubscribe();

            // Settings and model pairs are declared in both directions so values can be copied
            // either way. DTOs and undo snapshots map in one direction only, into models.
            Mapper.Initialize(cfg =>
            {
                //后端返回的推广计划的绘本数据 数据转换
                cfg.CreateMap<BookReportDto,BookReport>();
                #region 设置和推广计划间的映射

                cfg.CreateMap<AdPlan, PromotionPlan>();
                cfg.CreateMap<PromotionPlan, AdPlan>();

                #endregion
               

                #region 设置和推广组间的映射
                cfg.CreateMap<AdGroup, AdGroupModel>();
                cfg.CreateMap<AdGroupModel, AdGroup>();
                #endregion

                #region Undo模型和推广组Model间的映射
                cfg.CreateMap<AdGroupBatchEditUndo, AdGroupModel>();
                #endregion
            

                #region 设置与词包间的映射
                cfg.CreateMap<AdSearchKeywords, AdSearchKeywordsModel>();
                cfg.CreateMap<AdSearchKeywordsModel, AdSearchKeywords>();
                cfg.CreateMap<WordBatchEditUndo, AdSearchKeywordsModel>();
                #endregion

                #region 设置与设置创意间的映射
                cfg.CreateMap<AdAdvert, AdIdeaModel>();
                cfg.CreateMap<AdIdeaModel, AdAdvert>();
                #endregion
                #region AdvertBatchEditUndo与设置创意之间的映射
                cfg.CreateMap<AdvertBatchEditUndo, AdIdeaModel>();
                #endregion

                #region 设置和设置间的映射
                cfg.CreateMap<SettingModel, Setting>();
                #endregion

                #region
                cfg.CreateMap<RecommendDto, RankingModel>();
                
                #endregion
                cfg.CreateMap<AdZenmeNia, ZenmeNiaModel>();
                cfg.CreateMap<ZenmeNiaModel, AdZenmeNia>();

            });

            // The managers start last, after the mapping configuration is in place.
            PVManager.Current.Start();
            ErrorCodeManager.Current.Start();

        }
    }
}
