// AppVariable: the DataMoveObbevik files here are copies of 015's, whose AppVariable holds these two
// enums; MessageSendIndex, MessageReceiveIndex, CompressData and 061's DataMoveObbevik actions reach
// them through this namespace. Values as in 015's AppVariable.
namespace SolraDex.GBXXGL.Data.DataMoveObbevik
{
    public class AppVariable
    {
        /// <summary>Exit codes of the archive tool (CompressData logs them by name).</summary>
        public enum RARError
        {
            Success = 0, Warning = 1, deadlinessWarning = 2, CRCWarning = 3, EditLockFileWarning = 4,
            WriteWrong = 5, FileOpenWrong = 6, CommondWrong = 7, MemoryError = 8, FileCreateError = 9,
            UserInterrupt = 255
        }

        /// <summary>Side of the exchange: WW outer (sending) system, BN inner system.</summary>
        public enum SystemType { WW = 1, BN = 2 }
    }
}
