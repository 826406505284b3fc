/*
 * Operation that waits for the server response to one request type. The constructor registers a
 * handler. The first response unregisters it, then completes when the result matches, or when
 * resultValue is 0, and otherwise logs and cancels. Clean also unregisters, which covers Stop and
 * timeout.
 */
using System;
using DivinaMProtocol;

namespace Galnevia.Tutorial {
    public class WaitForResponse : UpdateOperation {

        private Type type;
        private Response_Result resultValue;

        public WaitForResponse(Type requestType, Response_Result resultValue = 0, float timeout = -1)
            : base(timeout) {
            type = requestType;
            this.resultValue = resultValue; //0 = any result
            Singleton<GameServerService>.Instance.AddCommandHandler(requestType, CommandHandler, 0, false);
        }

        protected override void Clean() {
            base.Clean();
            Singleton<GameServerService>.Instance.RemoveCommandHandler(type, CommandHandler);
        }

        private void CommandHandler(object data) {
            Singleton<GameServerService>.Instance.RemoveCommandHandler(type, CommandHandler);
            GameServerRes res = data as GameServerRes;
            // A null payload, or one that is not a GameServerRes, always cancels. With resultValue
            // 0, any GameServerRes completes.
            if (res == null || resultValue != 0 && res.iResultValue != resultValue) {
                UnityEngine.Debug.LogWarning("回應結果不符合預期, type=" + type + ", response=" + (res != null ? (object)res.iResultValue : null));
                Stop();
            }
            else {
                Done();
            }
        }

        protected override void OnUpdate() {
        }
    }
}
