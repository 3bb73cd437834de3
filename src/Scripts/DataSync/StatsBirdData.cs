/*
 * Holds one bird stat value tagged with its stat type. Each typed constructor sets the tag and
 * exactly one payload field, and every other field keeps its default (null, zero or default
 * Color32). Consumers must read dataSyncBirdStatType to know which field carries the value.
 * SyncBirdData groups lists of these entries by bird type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CockFighter {
   public class StatsBirdData {
      /// <summary>
      /// Tag naming which payload field below holds the value; the typed constructors leave all
      /// other fields unset.
      /// </summary>
      public Enumerators.DataSyncBirdStatType dataSyncBirdStatType;
      public string dataSyncBirdStatString;
      public long dataSyncBirdStatLong;
      public long[] dataSyncBirdStatLongMass;
      public List<int> dataSyncBirdStatIntList;
      public FightProgramm dataSyncBirdStatFightProgram;
      public Sponsor dataSyncBirdStatSponsor;
      public Bird dataSyncBirdStatBird;
      public Color32 dataSyncBirdStatColor32;
      public PowerControllerNew dataSyncBirdStatPowerControllerNew;

      /// <summary>
      /// Leaves the tag at the enum's default and every payload empty, so callers who fill fields
      /// by hand must set the tag themselves.
      /// </summary>
      public StatsBirdData() { }

      /// <summary>
      /// These overloads differ only by payload type, so a bare null argument matches several
      /// reference-type overloads and will not compile without a cast.
      /// </summary>
      public StatsBirdData(Enumerators.DataSyncBirdStatType dataSyncBirdStatType, string dataSyncBirdStatString) {
         this.dataSyncBirdStatString = dataSyncBirdStatString;
         this.dataSyncBirdStatType = dataSyncBirdStatType;
      }

      public StatsBirdData(Enumerators.DataSyncBirdStatType dataSyncBirdStatType, PowerControllerNew dataSyncBirdStatPowerControllerNew) {
         this.dataSyncBirdStatPowerControllerNew = dataSyncBirdStatPowerControllerNew;
         this.dataSyncBirdStatType = dataSyncBirdStatType;
      }

      /// <summary>
      /// Stores the list reference as given, so later changes the caller makes to that list show up
      /// in this entry.
      /// </summary>
      public StatsBirdData(Enumerators.DataSyncBirdStatType dataSyncBirdStatType, List<int> dataSyncBirdStatIntList) {
         this.dataSyncBirdStatIntList = dataSyncBirdStatIntList;
         this.dataSyncBirdStatType = dataSyncBirdStatType;
      }

      /// <summary>
      /// An int argument converts implicitly to long and lands here; for example, new
      /// StatsBirdData(t, 5) sets dataSyncBirdStatLong to 5.
      /// </summary>
      public StatsBirdData(Enumerators.DataSyncBirdStatType dataSyncBirdStatType, long dataSyncBirdStatLong) {
         this.dataSyncBirdStatLong = dataSyncBirdStatLong;
         this.dataSyncBirdStatType = dataSyncBirdStatType;
      }

      public StatsBirdData(Enumerators.DataSyncBirdStatType dataSyncBirdStatType, long[] dataSyncBirdStatLongMass) {
         this.dataSyncBirdStatLongMass = dataSyncBirdStatLongMass;
         this.dataSyncBirdStatType = dataSyncBirdStatType;
      }

      public StatsBirdData(Enumerators.DataSyncBirdStatType dataSyncBirdStatType, FightProgramm dataSyncBirdStatFightProgram) {
         this.dataSyncBirdStatFightProgram = dataSyncBirdStatFightProgram;
         this.dataSyncBirdStatType = dataSyncBirdStatType;
      }

      public StatsBirdData(Enumerators.DataSyncBirdStatType dataSyncBirdStatType, Sponsor dataSyncBirdStatSponsor) {
         this.dataSyncBirdStatSponsor = dataSyncBirdStatSponsor;
         this.dataSyncBirdStatType = dataSyncBirdStatType;
      }

      public StatsBirdData(Enumerators.DataSyncBirdStatType dataSyncBirdStatType, Bird dataSyncBirdStatBird) {
         this.dataSyncBirdStatBird = dataSyncBirdStatBird;
         this.dataSyncBirdStatType = dataSyncBirdStatType;
      }
      /// <summary>
      /// A struct field cannot be null, so only the tag shows whether this colour was actually
      /// supplied.
      /// </summary>
      public StatsBirdData(Enumerators.DataSyncBirdStatType dataSyncBirdStatType, Color32 dataSyncBirdStatColor32) {
         this.dataSyncBirdStatColor32 = dataSyncBirdStatColor32;
         this.dataSyncBirdStatType = dataSyncBirdStatType;
      }
   }
}
