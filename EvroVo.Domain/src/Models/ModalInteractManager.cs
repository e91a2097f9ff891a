/*
 * Keeps one shared table that maps each interaction type to a handler, so code can open a modal
 * interaction by type alone. Handlers are registered first; ShowModalWindow then looks one up,
 * runs it synchronously and returns its result.
 */
using System;
using System.Collections.Generic;

namespace EvroVo.Domain.Models
{
    public class ModalInteractManager
    {
        private Dictionary<ModalInteractType, Func<object, object>> innerProcessMap;

        private static ModalInteractManager instance;

        private ModalInteractManager()
        {
            innerProcessMap = new Dictionary<ModalInteractType, Func<object, object>>();
        }

        public static ModalInteractManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ModalInteractManager();
                }
                return instance;
            }
        }

        public void Register(ModalInteractType interactType, Func<object, object> processAction)
        {
            // Assigning through the indexer replaces any earlier handler for the same type instead
            // of throwing.
            innerProcessMap[interactType] = processAction;
        }

        public bool IsModalWindowRegistered(ModalInteractType interactType)
        {
            return innerProcessMap.ContainsKey(interactType);
        }

        /// <summary>
        /// 调用模态窗口交互，会阻塞后续处理
        /// </summary>
        /// <param name="interactType">交互类型</param>
        /// <param name="para">参数</param>
        /// <returns>交互返回值，如果是取消，返回null</returns>
        public object ShowModalWindow(ModalInteractType interactType, object para = null)
        {
            if (!innerProcessMap.ContainsKey(interactType))
            {
                // An unregistered type throws here; IsModalWindowRegistered lets callers check
                // first.
                throw new Exception("尚未注册该交互类型");
            }
            return innerProcessMap[interactType].Invoke(para);
        }
    }
}
