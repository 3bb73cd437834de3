/*
 * Groups the stat entries of one bird type into a single record, pairing the BirdType tag with its
 * list of StatsBirdData.
 */
namespace CockFighter {
	using System.Collections.Generic;

	internal class SyncBirdData {
      public Enumerators.BirdType dataSyncBirdType;
      public List<StatsBirdData> dataSyncBirdObj;

      public SyncBirdData() { }
      public SyncBirdData(Enumerators.BirdType dataSyncBirdType, List<StatsBirdData> dataSyncBirdObj) {
         this.dataSyncBirdType = dataSyncBirdType;
         this.dataSyncBirdObj = dataSyncBirdObj;
      }
   }
}
