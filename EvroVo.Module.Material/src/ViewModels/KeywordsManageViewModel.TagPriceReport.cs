/*
 * Applies batch tag and price edits to the selected keyword rows and loads keyword consumption
 * reports into the local database. Both update methods map selectedIndexs through DataProvider.IDs
 * and load rows via CommonHelper.ProducerConsumerProcess. They advance progressBar per row and
 * write a few columns with a bulk updater in one unit of work, then call DataProvider.Update after
 * the commit. LoadDataReport streams online keyword IDs into a batch processor whose callback
 * fetches report data from the service and bulk-inserts rows before the final commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroVo.Domain.Models;
using EvroVo.Domain.Events;
using EvroVo.Domain.Services;
using EvroVo.Controls;
using EvroVo.Common.Interfaces;
using System.ComponentModel.DataAnnotations;
using Dapper.FastCrud;
using Prism.Regions;
using EvroVo.Common.Services;
using Prism.Events;
using System.Windows.Threading;
using System.Windows;
using EvroVo.Common.Utils;
using EvroVo.Domain.Data;
using AutoMapper;
using EvroVo.Domain.Data.Repositories;
using NewLife;
using System.Collections;

namespace EvroVo.Module.Material.ViewModels
{
    public partial class KeywordsManageViewModel : BaseViewModel, INevigate, IExport
	{
		private void UpdateTagBatch()
		{
			using (var uow = DBContext.CreateUnitOfWork(false))
			{
				var repository = uow.GetRepository<IAdSearchKeywordsRepository>();
				// Only these columns are written, so the sparse AdSearchKeywords built per row
				// carries just the IDs and the changed values.
				var updater = repository.GetBulkUpdater(new List<string>() { "Tag", "TagStatus", "LocalUpdateTime" });
				CommonHelper.ProducerConsumerProcess(selectedIndexs,
					indexs =>
					{
						var ids = indexs.Select(i => DataProvider.IDs.ElementAt(i));
						return repository.FindItemsByIds(ids, false, false);
					},
					model =>
					{
						progressBar.Value += 1;
						var keywords = new AdSearchKeywords() { ID = model.ID, AdSearchKeywordsID = model.AdSearchKeywordsID };
						var keySet = new HashSet<string>();
						// Stored tags are comma-wrapped, e.g. ",a,c,"; removing empty entries
						// drops the outer commas so the set holds just a and c.
						if (!string.IsNullOrEmpty(model.Tag))
						{
							foreach (var key in model.Tag.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
							{
								keySet.Add(key);
							}
						}
						switch (vm.TagEditWay)
						{
							case TagEditWay.Append:
								foreach (var key in vm.TagResult)
								{
									keySet.Add(key.ToString());
								}
								// The set and the sort make the result canonical: ",a,c," appended
								// with b and c gives ",a,b,c,"; an empty set stores an empty
								// string rather than ",,".
								model.Tag = keySet.Count > 0 ? $",{string.Join(",", keySet.OrderBy(k => k))}," : "";
								break;
							case TagEditWay.Replace:
								model.Tag = vm.TagResult.Count > 0 ? $",{string.Join(",", vm.TagResult.OrderBy(k => k))}," : "";
								break;
							case TagEditWay.Delete:
								foreach (var key in vm.TagResult)
								{
									var k = key.ToString();
									if (keySet.Contains(k))
									{
										keySet.Remove(k);
									}
								}
								model.Tag = keySet.Count > 0 ? $",{string.Join(",", keySet.OrderBy(k => k))}," : "";
								break;
						}
						model.LocalUpdateTime = keywords.LocalUpdateTime = DateTime.Now;
						keywords.Tag = model.Tag;
						// TagStatus is 0 when the new tag text matches TagBackup and 1 otherwise.
						keywords.TagStatus = AdModel.CompareStr(model.Tag, model.TagBackup) ? 0 : 1;//文本匹配方式
						updater.Update(keywords);
					}, 20000, 100000);
				uow.Commit();//提交事务
			}
			DataProvider.Update();
		}

		private void UpdatePriceBatch()
		{
			using (var uow = DBContext.CreateUnitOfWork(false))
			{
				var repository = uow.GetRepository<IAdSearchKeywordsRepository>();
				var updater = repository.GetBulkUpdater(new List<string>() { "LocalUpdateTime", "LocalStatus", "IsError", "Errors", "Price" });
				CommonHelper.ProducerConsumerProcess(selectedIndexs,
					indexs =>
					{
						var ids = indexs.Select(i => DataProvider.IDs.ElementAt(i));
						return repository.FindItemsByIds(ids, false, false);
					},
					model =>
					{
						progressBar.Value += 1;
						// The mapped copy is the working object for computing and validating the
						// price; advKeywords is the sparse row actually written.
						var keywords = Mapper.Map<AdSearchKeywords>(model);
						var advKeywords = new AdSearchKeywords() { ID = model.ID, AdSearchKeywordsID = keywords.AdSearchKeywordsID };
						// Relative edits start from SortPrice, or 0 when it is null.
						decimal price = model.SortPrice ?? 0;
						switch (viewModel.EditType)
						{
							case BatchPriceEditType.Fixed:
								// A return here leaves only this row untouched: nothing is written
								// for it, though progressBar has already advanced.
								if (viewModel.FixedPrice == null) return;
								keywords.Price = viewModel.FixedPrice;
								break;
							case BatchPriceEditType.RaisePrice:
								if (viewModel.RaisePrice == null) return;
								switch (viewModel.RaisePriceOptWay)
								{
									case BatchPriceOptWay.Raise:
										price = price + viewModel.RaisePrice.Value;
										// Raising is capped at 999.99: a SortPrice of 5.00 raised
										// by 998 gives 1003.00, stored as 999.99.
										keywords.Price = price > 999.99m ? 999.99m : price;
										break;
									case BatchPriceOptWay.Lower:
										price = price - viewModel.RaisePrice.Value;
										// Lowering never goes below 0: 2.00 lowered by 3 stores 0.
										if (price < 0) price = 0;
										keywords.Price = price;
										break;
								}
								break;
							case BatchPriceEditType.RaiseRate:
								if (viewModel.RaiseRate == null) return;
								switch (viewModel.RaiseRateOptWay)
								{
									case BatchPriceOptWay.Raise:
										price = price * (1 + viewModel.RaiseRate.Value / 100);
										keywords.Price = price > 999.99m ? 999.99m : price;
										break;
									case BatchPriceOptWay.Lower:
										keywords.Price = price * (1 - viewModel.RaiseRate.Value / 100);
										if (keywords.Price < 0) keywords.Price = 0;
										break;
								}
								break;
							case BatchPriceEditType.AdGroup:
								// Rows with no positive price are skipped.
								if (keywords.Price == null || keywords.Price <= 0) return;
								keywords.Price = 0;//使用0作为哨兵
								break;
							case BatchPriceEditType.Suggest:
								switch (viewModel.BatchPriceSuggest)
								{
									case BatchPriceSuggest.Left:
										if (model.DisplayLeftPrice != null)
										{
											// Each accepted suggestion publishes one page-view
											// event; a row whose suggested price is null is
											// skipped without one.
											_ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.KeywordsLeftPriceAccept, 1));
											keywords.Price = model.DisplayLeftPrice;
										}
										else return;
										break;
									case BatchPriceSuggest.Left3:
										if (model.DisplayLeft3Price != null)
										{
											_ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.KeywordsLeft3PriceAccept, 1));
											keywords.Price = model.DisplayLeft3Price;
										}
										else return;
										break;
									case BatchPriceSuggest.Min:
										if (model.DisplayMinPrice != null)
										{
											_ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.KeywordsMinPriceAccept, 1));
											keywords.Price = model.DisplayMinPrice;
										}
										else return;
										break;
								}
								break;
						}
						// Validation runs on the computed price before anything is copied, and
						// UpdateLocalStatus runs only after the new price, IsError and Errors are
						// on the model, so LocalStatus reflects them.
						AdModel.ValidateKeywords(keywords, model.AdPlanExpAmt, (int?)model.AdPlanDevice);//提交之前先验证关键词
						advKeywords.IsError = model.IsError = keywords.IsError;
						advKeywords.Errors = model.Errors = keywords.Errors;
						advKeywords.Price = model.Price = keywords.Price;
						//重新计算状态
						model.UpdateLocalStatus();
						advKeywords.LocalStatus = (int?)model.LocalStatus;
						model.LocalUpdateTime = advKeywords.LocalUpdateTime = DateTime.Now;
						updater.Update(advKeywords);
					}, 20000, 100000);
				uow.Commit();//提交事务
			}
			DataProvider.Update();
		}

		private void LoadDataReport()
		{
			long loadCount = 0;
			// The static callback is read on each call, so null at that moment simply means no
			// progress is reported.
			Action<long> loadStepCallBack = c => { if (KeywordsManageViewModel.reportLoadStepCallBack != null) KeywordsManageViewModel.reportLoadStepCallBack(c); };
			bool isGetDataReportAllOk = true;
			using (var uow = DBContext.CreateUnitOfWork(false))
			{
				var insertor = uow.GetBulkInsert<AdSearchKeywordsRpt>();
				IBatchOperateProcessor<long> batchOperateProcessor = new AdKeywordReportBatchOperator(onlineIds =>
				{
					// loadCount is cumulative across batches, so the callback gets the running
					// total of IDs sent to the service.
					loadCount += onlineIds.Count();
					loadStepCallBack?.Invoke(loadCount);
					var dianjingService = ServiceFactory.GetService<IDianjingService>();
					// The service call is waited on synchronously through Result inside the batch
					// callback.
					var rs = dianjingService.GetKeyWordsConsumeReport(Global.CurrentUser.UserId, this.materialReportSelectModel.StartDate, this.materialReportSelectModel.EndDate, onlineIds, this.materialReportSelectModel.DeviceType, false).Result as ResultData;
					// A null result or nonzero Errno for any batch marks the load as not fully
					// successful, yet rows inserted from other batches are still committed.
					if (rs != null && rs.Errno == 0)
					{
						var data = rs.Data as IEnumerable;
						if (data != null)
						{
							foreach (KeyValuePair<string, object> item in data)
							{
								var d = item.Value as IDictionary<string, object>;
								var rpt = new AdSearchKeywordsRpt()
								{
									AdSearchKeywordsID = Utility.ToLong(d["ad_keyword_id"]),
									Clicks = Utility.ToInt(d["clicks"]),
									TotalCost = d["costs"].ToDecimal(),
									Views = Utility.ToInt(d["views"])
								};
								// Rows with no clicks, cost or views are not stored.
								if (rpt.Clicks != 0 || rpt.TotalCost != 0 || rpt.Views != 0)
								{
									// With 3 clicks, 200 views and a cost of 4.50, Ctr is 0.015
									// and CPC is 1.50; zero views or clicks give 0 instead of
									// dividing.
									rpt.Ctr = rpt.Views == 0 ? 0 : Math.Round((decimal)rpt.Clicks / Convert.ToDecimal(rpt.Views), 4);
									rpt.CPC = rpt.Clicks == 0 ? 0 : Math.Round(rpt.TotalCost / rpt.Clicks, 2);
									insertor.Insert(rpt);
								}
							}
						}
					}
					else isGetDataReportAllOk = false;
				});
				KeywordsManageViewModel.ForeachIds((IEnumerable<long> splitList) =>
				{
					// Only rows with a nonzero AdSearchKeywordsID are sent, one ID at a time.
					foreach (var keywords in DBContext.GetRepository<IAdSearchKeywordsRepository>().FindItems(c => c.Where($"{nameof(AdSearchKeywords.ID):C} IN ({splitList.Join(",", null)}) and AdSearchKeywordsID!=0")))
					{
						batchOperateProcessor.SendData(keywords.AdSearchKeywordsID).Wait();
					}
				});
				// The last batch, smaller than a full one, goes out once nothing more is sent;
				// every batch is stored before the commit.
				batchOperateProcessor.CompleteSendData();
				batchOperateProcessor.Completion.Wait();
				uow.Commit();

			}
			// ReportLastSuccessTime moves forward only when every batch succeeded.
			if (isGetDataReportAllOk)
			{
				KeywordsManageViewModel.dianjingSetting.ReportLastSuccessTime = DateTime.Now;
				DBContext.CreateUnitOfWork(false).Execute("");
			}
			// ReportService.LoadReport runs only when materialReportSelected is set, whether or
			// not every batch succeeded.
			if (materialReportSelected)
			{
				ReportService.LoadReport();
			}
		}
    }
}
