/*
 * Wraps any payload as object under a DataSyncType tag, so readers must check the tag before
 * casting dataSyncObj back.
 */
namespace CockFighter {
   internal class SyncData {
      public Enumerators.DataSyncType dataSyncType;
      public object dataSyncObj;

      public SyncData() { }

      public SyncData(Enumerators.DataSyncType dataSyncType, object dataSyncObj) {
         this.dataSyncType = dataSyncType;
         this.dataSyncObj = dataSyncObj;
      }

   }
}
