/*
 * Defines a serializable tool status type: an Id that is cast to and from ToolState, full and
 * abbreviated localized names, a background color string, four hardware flags and six workflow
 * flags. IsValid delegates to both names, and IsUnique compares the names against other types with
 * different ids. WillRemoveFromDevices compares the flags with another status type to find
 * hardware types that are switched off. StatusTypeConsts supplies one built-in default per
 * supported ToolState, a list of protected states, and GetDefault, which maps an id to the shared
 * default instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlriTra.Common;

namespace AtcDataContracts
{
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class WcfStatusType
    {
        /// <summary>
        /// Id doubles as a ToolState value: IsProtected and GetDefault both read it through a cast
        /// between int and ToolState, and every default sets it to the int value of its own state.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Id { get; set; }

        /// <summary>
        /// LogInfo, IsValid and IsUnique all call into this without a null check, so a status type
        /// needs both names set before it reaches them.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public WcfLocalizedString NameCommon { get; set; }

        [System.Runtime.Serialization.DataMember]
        public WcfLocalizedString NameAbbreviation { get; set; }

        /// <summary>
        /// Kept as an unparsed string and logged as it is. None of the defaults sets it, so it
        /// stays null there.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string BackgroundColor { get; set; }

        // hardware capabilities
        [System.Runtime.Serialization.DataMember]
        public bool ToolboxEnabled { get; set; }

        /// <summary>
        /// WillRemoveFromDevices reads this for the Locker case, ToolboxEnabled above for the
        /// Toolbox case and RfidToolboxEnabled below for the RFID_Toolbox case. None of the three
        /// is set by any default.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool LockerEnabled { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool RfidToolboxEnabled { get; set; }

        /// <summary>
        /// WillRemoveFromDevices takes no action for Tool_Crib, so switching this flag never lists
        /// a device. Only the three out-for defaults set it.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool ToolCribEnabled { get; set; }

        // workflow settings
        [System.Runtime.Serialization.DataMember]
        public bool IssuedWarning { get; set; }

        /// <summary>
        /// IssuedWarning above is set only by the four requested defaults (calibration, inspection,
        /// repair, replacement). GenerateAlert is set by eight of the sixteen defaults: every one
        /// except wrong tool, not available, not issued, not received, not returned and the three
        /// out-for defaults.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool GenerateAlert { get; set; }

        /// <summary>
        /// Only LostDefault sets this flag.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool HideIssuedToolState { get; set; }

        /// <summary>
        /// Set only by CalibrationOverdueDefault and InspectionOverdueDefault.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool ReturnClearPrompt { get; set; }

        /// <summary>
        /// Set only by WrongToolDefault, which is also the only default to set ReturnWarning below.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool BlockSetWhenPresent { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool ReturnWarning { get; set; }

        /// <summary>
        /// Passes both localized names, NameCommon first, to TrimAllStringProperties. Both names
        /// must be present for this to reach the second one.
        /// </summary>
        public void TrimAllLocalizedStrings()
        {
            NameCommon.TrimAllStringProperties();
            NameAbbreviation.TrimAllStringProperties();
        }

        /// <summary>
        /// Nests the full LogInfo of each name, so one status type logs all eighteen localized
        /// strings. The abbreviation is labelled NameAbbreviated in the output, and a null
        /// NameCommon or NameAbbreviation throws NullReferenceException here.
        /// </summary>
        public string LogInfo()
        {
            StringBuilder logInfo = new StringBuilder();
            logInfo.Append(string.Format("Id = {0}; ", Id));
            logInfo.Append(string.Format("NameCommon = {0}; ", NameCommon.LogInfo()));
            logInfo.Append(string.Format("NameAbbreviated = {0}; ", NameAbbreviation.LogInfo()));
            logInfo.Append(string.Format("BackgroundColor = {0}; ", BackgroundColor));
            logInfo.Append(string.Format("ToolboxEnabled = {0}; ", ToolboxEnabled));
            logInfo.Append(string.Format("LockerEnabled = {0}; ", LockerEnabled));
            logInfo.Append(string.Format("RfidToolboxEnabled = {0}; ", RfidToolboxEnabled));
            logInfo.Append(string.Format("ToolCribEnabled = {0}; ", ToolCribEnabled));
            logInfo.Append(string.Format("IssuedWarning = {0}; ", IssuedWarning));
            logInfo.Append(string.Format("GenerateAlert = {0}; ", GenerateAlert));
            logInfo.Append(string.Format("HideIssuedToolState = {0}; ", HideIssuedToolState));
            logInfo.Append(string.Format("ReturnClearPrompt = {0}; ", ReturnClearPrompt));
            logInfo.Append(string.Format("BlockSetWhenPresent = {0}; ", BlockSetWhenPresent));
            logInfo.Append(string.Format("ReturnWarning = {0}; ", ReturnWarning));
            return logInfo.ToString();
        }

        /// <summary>
        /// Only the names are checked; Id, BackgroundColor and the flags are not validated.
        /// </summary>
        public bool IsValid()
        {
            // Because || short-circuits, NameAbbreviation is checked only when NameCommon passes,
            // so each call logs at most one invalid name.
            if (!NameCommon.IsValid() || !NameAbbreviation.IsValid())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Example: a status type whose Id equals (int)ToolState.LOST returns true, and so does one
        /// with NOT_RECEIVED; every other id returns false, whatever its names or flags.
        /// </summary>
        public bool IsProtected()
        {
            return StatusTypeConsts.ProtectedTypes.Any(t => (int)t == Id);
        }

        /// <summary>
        /// A null toCompare array, or an entry in it with a null name, throws
        /// NullReferenceException, since the names are called without checks.
        /// </summary>
        public bool IsUnique(WcfStatusType[] toCompare)
        {
            // Finds the first entry with a different Id whose common name or abbreviation shares
            // any one language's text, ignoring case, with the same kind of name here. Entries
            // with this Id are skipped, so the list may include this status type itself. Example:
            // another type with abbreviation EN "lost" conflicts with one whose EN is "Lost". Only
            // that first conflict is logged.
            var sameNameOtherId = toCompare.FirstOrDefault(t => t.Id != this.Id
                                                                && (!t.NameCommon.IsUnique(this.NameCommon)
                                                                    || !t.NameAbbreviation.IsUnique(this.NameAbbreviation)));
            if (null != sameNameOtherId)
            {
                Log.Write(Log.Type.ERROR, "This status type conflicts with status type id {0}: {1}", sameNameOtherId.Id,
                    LogInfo()
                );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lists each hardware type that is enabled on this instance but disabled on update, in
        /// enum declaration order. Example: this has Locker and Toolbox enabled, and update keeps
        /// Toolbox but drops Locker, so the result is [Locker]. Turning a flag on never adds
        /// anything. Called on any of the built-in defaults it always returns an empty list,
        /// because none of them enables Locker, RFID toolbox or toolbox.
        /// </summary>
        public List<DeviceHardwareTypes> WillRemoveFromDevices(WcfStatusType update)
        {
            List<DeviceHardwareTypes> removeFrom = new List<DeviceHardwareTypes>();

            // Iterates every declared DeviceHardwareTypes value, so each enum member must have a
            // case below.
            foreach (DeviceHardwareTypes hardware in Enum.GetValues(typeof(DeviceHardwareTypes)).Cast<DeviceHardwareTypes>())
            {
                switch (hardware)
                {
                    case DeviceHardwareTypes.Locker:
                        if (!update.LockerEnabled && this.LockerEnabled)
                        {
                            removeFrom.Add(DeviceHardwareTypes.Locker);
                        }
                        break;
                    case DeviceHardwareTypes.RFID_Toolbox:
                        if (!update.RfidToolboxEnabled && this.RfidToolboxEnabled)
                        {
                            removeFrom.Add(DeviceHardwareTypes.RFID_Toolbox);
                        }
                        break;
                    case DeviceHardwareTypes.Toolbox:
                        if (!update.ToolboxEnabled && this.ToolboxEnabled)
                        {
                            removeFrom.Add(DeviceHardwareTypes.Toolbox);
                        }
                        break;
                    // Tool_Crib is accepted but never added, whatever ToolCribEnabled holds on
                    // either side.
                    case DeviceHardwareTypes.Tool_Crib:
                        break;
                    // Any other enum member is logged and then throws, so adding a
                    // DeviceHardwareTypes member makes every call throw until a case is added for
                    // it.
                    default:
                        Log.Write(Log.Type.ERROR, "Unsupported hardware type: {0}", hardware.ToString());
                        throw new Exception("Unsupported hardware type");
                }
            }

            return removeFrom;
        }
    }

    /// <summary>
    /// Static holder for status-type constants. Its field initializers run before the fields are
    /// first read, and each default is a single shared, mutable WcfStatusType instance.
    /// </summary>
    public static class StatusTypeConsts
    {
        /// <summary>
        /// IdMin and IdMax are readonly rather than const, so assemblies that reference them read
        /// the values at run time and pick up a change without being recompiled.
        /// </summary>
        public static readonly int IdMin = 1;
        public static readonly int IdMax = 100;
        /// <summary>
        /// IsProtected compares status ids with the int values of these states, so LostDefault and
        /// NotReceivedDefault are the only protected defaults. The order of the entries does not
        /// matter because Any only tests membership.
        /// </summary>
        public static ToolState[] ProtectedTypes = new ToolState[]
                                                   {
                                                       ToolState.LOST,
                                                       ToolState.NOT_RECEIVED
                                                   };

        // Should be used when adding a new enum value in ToolState. Then the default status type can be set in the database.
        public static WcfStatusType GetDefault(int id)
        {
            // The cast accepts any int without checking that it is a defined ToolState. Example:
            // GetDefault((int)ToolState.LOST) returns LostDefault itself, not a copy, so a caller
            // that changes the returned object changes what every later call returns.
            ToolState state = (ToolState)id;
            switch (state)
            {
                case ToolState.CALIBRATION_OVERDUE: return CalibrationOverdueDefault;
                case ToolState.CALIBRATION_REQUESTED: return CalibrationRequestedDefault;
                case ToolState.INSPECTION_OVERDUE: return InspectionOverdueDefault;
                case ToolState.INSPECTION_REQUESTED: return InspectionRequestedDefault;
                case ToolState.LOST: return LostDefault;
                case ToolState.NOT_AVAILABLE: return NotAvailableDefault;
                case ToolState.NOT_ISSUED: return NotIssuedDefault;
                case ToolState.NOT_RECEIVED: return NotReceivedDefault;
                case ToolState.NOT_RETURNED: return NotReturnedDefault;
                case ToolState.OUT_FOR_CALIBRATION: return OutForCalibrationDefault;
                case ToolState.OUT_FOR_INSPECTION: return OutForInspectionDefault;
                case ToolState.OUT_FOR_REPLACE_OR_REPAIR: return OutForReplaceOrRepairDefault;
                case ToolState.REPAIR_REQUESTED: return RepairRequestedDefault;
                case ToolState.REPLACEMENT_REQUESTED: return ReplacementRequestedDefault;
                case ToolState.USER_DID_NOT_CONFIRM: return UserDidNotConfirmDefault;
                case ToolState.WRONG_TOOL: return WrongToolDefault;
                // Reached by an undefined number and by a ToolState member that has no default
                // above; the id is logged before ArgumentException is thrown.
                default:
                    Log.Write(Log.Type.ERROR, "Unsupported default status type: {0}", state);
                    throw new ArgumentException("Unsupported default status type");
            }
        }


        /// <summary>
        /// Default for WRONG_TOOL. It is the only default with ReturnWarning and
        /// BlockSetWhenPresent set, and every other flag, including all four hardware flags, stays
        /// false. Its KO, JA and ZH abbreviations repeat the full names. IsUnique never compares
        /// them with each other, because it checks NameCommon against NameCommon and
        /// NameAbbreviation against NameAbbreviation. BackgroundColor is left null, as in every
        /// default here.
        /// </summary>
        public static readonly WcfStatusType WrongToolDefault = new WcfStatusType()
                                                                {
                                                                    Id = (int)ToolState.WRONG_TOOL,
                                                                    NameCommon = new WcfLocalizedString()
                                                                        {
                                                                            ES = "Herramienta incorrecta",
                                                                            PT = "Ferramenta errada",
                                                                            DE = "Falsche Werkzeug",
                                                                            EN = "Wrong tool",
                                                                            FR = "Outil erroné",
                                                                            IT = "Strumento errato",
                                                                            KO = "잘못된 도구",
                                                                            JA = "不正なツール",
                                                                            ZH = "錯誤的工具"
                                                                        },
                                                                    NameAbbreviation = new WcfLocalizedString()
                                                                        {
                                                                            ES = "HI",
                                                                            PT = "FE",
                                                                            DE = "FW",
                                                                            EN = "WT",
                                                                            FR = "OE",
                                                                            IT = "SE",
                                                                            KO = "잘못된 도구",
                                                                            JA = "不正なツール",
                                                                            ZH = "錯誤的工具"
                                                                        },
                                                                    ReturnWarning = true,
                                                                    BlockSetWhenPresent = true
                                                                };

        /// <summary>
        /// Default for USER_DID_NOT_CONFIRM, with GenerateAlert as its only flag. No hardware flag
        /// is set, so WillRemoveFromDevices called on this object returns an empty list for any
        /// update. All nine languages are filled with non-blank text in both names, so IsValid
        /// returns true for it.
        /// </summary>
        public static readonly WcfStatusType UserDidNotConfirmDefault = new WcfStatusType()
                                                                        {
                                                                            Id = (int)ToolState.USER_DID_NOT_CONFIRM,
                                                                            NameCommon = new WcfLocalizedString()
                                                                                {
                                                                                    ES = "Usuario no confirmado",
                                                                                    PT = "Usuário não confirmado",
                                                                                    DE = "Benutzer ist nicht bestätigt",
                                                                                    EN = "User did not confirm",
                                                                                    FR = "Utilisateur n'a pas confirmé",
                                                                                    IT = "Utente non ha confermato",
                                                                                    KO = "사용자 확인되지 않음",
                                                                                    JA = "ユーザーが確認されていません",
                                                                                    ZH = "使用者未確認"
                                                                                },
                                                                            NameAbbreviation = new WcfLocalizedString()
                                                                                {
                                                                                    ES = "Sin conf",
                                                                                    PT = "Não conf",
                                                                                    DE = "Nicht best.",
                                                                                    EN = "Not conf",
                                                                                    FR = "Non conf",
                                                                                    IT = "Non conf",
                                                                                    KO = "미인증",
                                                                                    JA = "未認証",
                                                                                    ZH = "未確認"
                                                                                },
                                                                            GenerateAlert = true
                                                                        };

        /// <summary>
        /// Default for CALIBRATION_OVERDUE, which sets GenerateAlert and ReturnClearPrompt. A
        /// case-insensitive match in any one language with the same kind of name on another type
        /// with a different id makes IsUnique fail in both directions. For example, an abbreviation
        /// whose EN is "over" conflicts with this one.
        /// </summary>
        public static readonly WcfStatusType CalibrationOverdueDefault = new WcfStatusType()
                                                                         {
                                                                             Id = (int)ToolState.CALIBRATION_OVERDUE,
                                                                             NameCommon = new WcfLocalizedString()
                                                                                 {
                                                                                     ES = "Calibración vencida",
                                                                                     PT = "Calibração vencida",
                                                                                     DE = "Überfällige Kalibrierung",
                                                                                     EN = "Calibration overdue",
                                                                                     FR = "Calibrage en retard",
                                                                                     IT = "Calibrazione in ritardo",
                                                                                     KO = "Calibration 초과",
                                                                                     JA = "延滞して校正",
                                                                                     ZH = "校準超期"
                                                                                 },
                                                                             NameAbbreviation = new WcfLocalizedString()
                                                                                 {
                                                                                     ES = "Venc",
                                                                                     PT = "Venc",
                                                                                     DE = "Verf.",
                                                                                     EN = "Over",
                                                                                     FR = "Exp",
                                                                                     IT = "Scad",
                                                                                     KO = "오버",
                                                                                     JA = "開催",
                                                                                     ZH = "上校"
                                                                                 },
                                                                             GenerateAlert = true,
                                                                             ReturnClearPrompt = true
                                                                         };

        /// <summary>
        /// Default for CALIBRATION_REQUESTED, with IssuedWarning and GenerateAlert, the same flag
        /// pair as the inspection, repair and replacement requested defaults. Its Id is the int
        /// value of CALIBRATION_REQUESTED, which is also the id that makes GetDefault return this
        /// object.
        /// </summary>
        public static readonly WcfStatusType CalibrationRequestedDefault = new WcfStatusType()
                                                                           {
                                                                               Id = (int)ToolState.CALIBRATION_REQUESTED,
                                                                               NameCommon = new WcfLocalizedString()
                                                                                   {
                                                                                       ES = "Se ha solicitado calibración",
                                                                                       PT = "Calibração solicitada",
                                                                                       DE = "Kalibrierung angefordert",
                                                                                       EN = "Calibration requested",
                                                                                       FR = "Calibrage demandé",
                                                                                       IT = "Calibrazione richiesta",
                                                                                       KO = "Calibration 요청",
                                                                                       JA = "要求される校正",
                                                                                       ZH = "请求的校准"
                                                                                   },
                                                                               NameAbbreviation = new WcfLocalizedString()
                                                                                   {
                                                                                       ES = "Solic cal",
                                                                                       PT = "Solic cal",
                                                                                       DE = "Kal. angef.",
                                                                                       EN = "Cal req",
                                                                                       FR = "Cal dem",
                                                                                       IT = "Cal rich",
                                                                                       KO = "보정 요청",
                                                                                       JA = "校正要求",
                                                                                       ZH = "校準要求"
                                                                                   },
                                                                               IssuedWarning = true,
                                                                               GenerateAlert = true
                                                                           };

        /// <summary>
        /// Default for INSPECTION_OVERDUE, with the same flags as CalibrationOverdueDefault:
        /// GenerateAlert and ReturnClearPrompt. Its EN, DE, FR and IT abbreviations are the same
        /// text. That is allowed, because IsUnique only compares a language with the same language
        /// on another type.
        /// </summary>
        public static readonly WcfStatusType InspectionOverdueDefault = new WcfStatusType()
                                                                        {
                                                                            Id = (int)ToolState.INSPECTION_OVERDUE,
                                                                            NameCommon = new WcfLocalizedString()
                                                                                {
                                                                                    ES = "Verificación vencida",
                                                                                    PT = "Inspeção vencida",
                                                                                    DE = "Überfällige Inspektion",
                                                                                    EN = "Inspection overdue",
                                                                                    FR = "Inspection en retard",
                                                                                    IT = "Ispezione in ritardo",
                                                                                    KO = "지연 조사",
                                                                                    JA = "延滞して検査",
                                                                                    ZH = "延遲落成"
                                                                                },
                                                                            NameAbbreviation = new WcfLocalizedString()
                                                                                {
                                                                                    ES = "Verif",
                                                                                    PT = "Inspe",
                                                                                    DE = "Insp",
                                                                                    EN = "Insp",
                                                                                    FR = "Insp",
                                                                                    IT = "Insp",
                                                                                    KO = "조사",
                                                                                    JA = "調査",
                                                                                    ZH = "檢查"
                                                                                },
                                                                            GenerateAlert = true,
                                                                            ReturnClearPrompt = true
                                                                        };

        /// <summary>
        /// Default for INSPECTION_REQUESTED, with IssuedWarning and GenerateAlert. GetDefault hands
        /// back this very object for that id, so TrimAllLocalizedStrings, or any property change
        /// made through that reference, alters the default for every later caller in the process.
        /// </summary>
        public static readonly WcfStatusType InspectionRequestedDefault = new WcfStatusType()
                                                                          {
                                                                              Id = (int)ToolState.INSPECTION_REQUESTED,
                                                                              NameCommon = new WcfLocalizedString()
                                                                                  {
                                                                                      ES = "Se ha solicitado verificación",
                                                                                      PT = "Inspeção requerida",
                                                                                      DE = "Inspektion angefordert",
                                                                                      EN = "Inspection requested",
                                                                                      FR = "Inspection demandée",
                                                                                      IT = "Ispezione richiesta",
                                                                                      KO = "요청된 조사",
                                                                                      JA = "要求されて校正",
                                                                                      ZH = "請求落成"
                                                                                  },
                                                                              NameAbbreviation = new WcfLocalizedString()
                                                                                  {
                                                                                      ES = "Solic verif",
                                                                                      PT = "Solic insp",
                                                                                      DE = "Insp. angef.",
                                                                                      EN = "Insp req",
                                                                                      FR = "Insp dem",
                                                                                      IT = "Isp rich",
                                                                                      KO = "조사 요청",
                                                                                      JA = "検査要求",
                                                                                      ZH = "檢查要求"
                                                                                  },
                                                                              IssuedWarning = true,
                                                                              GenerateAlert = true
                                                                          };

        /// <summary>
        /// Default for LOST, the only default with HideIssuedToolState, set together with
        /// GenerateAlert. LOST is listed in ProtectedTypes, so IsProtected returns true for this
        /// object and for any status type whose Id is the int value of LOST. Its ES and PT common
        /// names are both Perdido, and its EN abbreviation equals its EN common name. Neither
        /// affects IsUnique, which never compares across languages or across the two kinds of name.
        /// </summary>
        public static readonly WcfStatusType LostDefault = new WcfStatusType()
                                                           {
                                                               Id = (int)ToolState.LOST,
                                                               NameCommon = new WcfLocalizedString()
                                                                   {
                                                                       ES = "Perdido",
                                                                       PT = "Perdido",
                                                                       DE = "Verloren",
                                                                       EN = "Lost",
                                                                       FR = "Perdu",
                                                                       IT = "Perso",
                                                                       KO = "실종",
                                                                       JA = "失われた",
                                                                       ZH = "迷失"
                                                                   },
                                                               NameAbbreviation = new WcfLocalizedString()
                                                                   {
                                                                       ES = "Pérd",
                                                                       PT = "Perd",
                                                                       DE = "Verl.",
                                                                       EN = "Lost",
                                                                       FR = "Perd",
                                                                       IT = "Pers",
                                                                       KO = "실종",
                                                                       JA = "失われた",
                                                                       ZH = "迷失"
                                                                   },
                                                               GenerateAlert = true,
                                                               HideIssuedToolState = true
                                                           };

        /// <summary>
        /// Default for NOT_AVAILABLE, with every flag false; NotIssuedDefault, NotReceivedDefault
        /// and NotReturnedDefault are flagless in the same way. IsProtected returns false for it,
        /// since NOT_AVAILABLE is not in ProtectedTypes.
        /// </summary>
        public static readonly WcfStatusType NotAvailableDefault = new WcfStatusType()
                                                                   {
                                                                       Id = (int)ToolState.NOT_AVAILABLE,
                                                                       NameCommon = new WcfLocalizedString()
                                                                           {
                                                                               ES = "No disponible",
                                                                               PT = "Não disponível",
                                                                               DE = "Nicht verfügbar",
                                                                               EN = "Not available",
                                                                               FR = "Indisponible",
                                                                               IT = "Non disponibile",
                                                                               KO = "사용할 수",
                                                                               JA = "入手できません",
                                                                               ZH = "不提供"
                                                                           },
                                                                       NameAbbreviation = new WcfLocalizedString()
                                                                           {
                                                                               ES = "No dispo",
                                                                               PT = "Indis",
                                                                               DE = "N verf",
                                                                               EN = "Inact",
                                                                               FR = "Indis",
                                                                               IT = "NDisp",
                                                                               KO = "비활성",
                                                                               JA = "非アクティブ",
                                                                               ZH = "關閉"
                                                                           }
                                                                   };

        /// <summary>
        /// Default for NOT_ISSUED, flagless like NotAvailableDefault. Its ZH abbreviation repeats
        /// its ZH common name, which IsUnique's same-kind comparisons ignore. LogInfo on it prints
        /// False for every flag and an empty BackgroundColor.
        /// </summary>
        public static readonly WcfStatusType NotIssuedDefault = new WcfStatusType()
                                                                {
                                                                    Id = (int)ToolState.NOT_ISSUED,
                                                                    NameCommon = new WcfLocalizedString()
                                                                        {
                                                                            ES = "No Emitido",
                                                                            PT = "Não emitido",
                                                                            DE = "Nicht ausgegebene",
                                                                            EN = "Not Issued",
                                                                            FR = "Non émis",
                                                                            IT = "Non emessa",
                                                                            KO = "발행되지 않음",
                                                                            JA = "発行されていません",
                                                                            ZH = "不發行"
                                                                        },
                                                                    NameAbbreviation = new WcfLocalizedString()
                                                                        {
                                                                            ES = "No emit",
                                                                            PT = "N emit",
                                                                            DE = "Nicht a",
                                                                            EN = "Not IS",
                                                                            FR = "N émi",
                                                                            IT = "Non e",
                                                                            KO = "아니 이슈",
                                                                            JA = "いない問題",
                                                                            ZH = "不發行"
                                                                        }
                                                                };

        /// <summary>
        /// Default for NOT_RECEIVED. It is the second entry in ProtectedTypes, so IsProtected
        /// returns true for it, even though, unlike LostDefault, it sets no flags.
        /// </summary>
        public static readonly WcfStatusType NotReceivedDefault = new WcfStatusType()
                                                                  {
                                                                      Id = (int)ToolState.NOT_RECEIVED,
                                                                      NameCommon = new WcfLocalizedString()
                                                                          {
                                                                              ES = "No recibido",
                                                                              PT = "Não recebido",
                                                                              DE = "Nicht empfangen",
                                                                              EN = "Not Received",
                                                                              FR = "Non reçu",
                                                                              IT = "Non ricevuto",
                                                                              KO = "받지",
                                                                              JA = "受け取られていません",
                                                                              ZH = "沒收到"
                                                                          },
                                                                      NameAbbreviation = new WcfLocalizedString()
                                                                          {
                                                                              ES = "No Rec",
                                                                              PT = "N Rec",
                                                                              DE = "Nicht e",
                                                                              EN = "Not Rec",
                                                                              FR = "N Rçu",
                                                                              IT = "Non D",
                                                                              KO = "아니야 전",
                                                                              JA = "いない部",
                                                                              ZH = "未領取"
                                                                          }
                                                                  };

        /// <summary>
        /// Default for NOT_RETURNED, with every flag false. IsUnique compares it ordinally,
        /// ignoring case, so another type whose common name EN is "not returned" conflicts with
        /// this one, while "Not Returned!" does not.
        /// </summary>
        public static readonly WcfStatusType NotReturnedDefault = new WcfStatusType()
                                                                  {
                                                                      Id = (int)ToolState.NOT_RETURNED,
                                                                      NameCommon = new WcfLocalizedString()
                                                                          {
                                                                              ES = "No Devuelto",
                                                                              PT = "Não retornado",
                                                                              DE = "Nicht zurückgegeben",
                                                                              EN = "Not Returned",
                                                                              FR = "Pas de retour",
                                                                              IT = "Non restituito",
                                                                              KO = "반품되지 않음",
                                                                              JA = "返されませんでした",
                                                                              ZH = "不返回"
                                                                          },
                                                                      NameAbbreviation = new WcfLocalizedString()
                                                                          {
                                                                              ES = "No devo",
                                                                              PT = "N retor",
                                                                              DE = "Nicht z",
                                                                              EN = "Not Ret",
                                                                              FR = "N Ret",
                                                                              IT = "Non re",
                                                                              KO = "아니 ​​회전",
                                                                              JA = "いない回転",
                                                                              ZH = "未返回"
                                                                          }
                                                                  };

        /// <summary>
        /// Default for OUT_FOR_CALIBRATION, one of the three defaults that set ToolCribEnabled and
        /// no other flag. WillRemoveFromDevices has no action for Tool_Crib, so comparing this
        /// default with an update that turns ToolCribEnabled off returns an empty list. Its
        /// abbreviation is Cal in the first seven languages, and that repetition within one type is
        /// not checked.
        /// </summary>
        public static readonly WcfStatusType OutForCalibrationDefault = new WcfStatusType()
                                                                        {
                                                                            Id = (int)ToolState.OUT_FOR_CALIBRATION,
                                                                            NameCommon = new WcfLocalizedString()
                                                                                {
                                                                                    ES = "Calibración",
                                                                                    PT = "Calibração",
                                                                                    DE = "Kalibrierung",
                                                                                    EN = "Calibration",
                                                                                    FR = "Calibrage",
                                                                                    IT = "Calibramento",
                                                                                    KO = "보정",
                                                                                    JA = "較正",
                                                                                    ZH = "校準"
                                                                                },
                                                                            NameAbbreviation = new WcfLocalizedString()
                                                                                {
                                                                                    ES = "Cal",
                                                                                    PT = "Cal",
                                                                                    DE = "Cal",
                                                                                    EN = "Cal",
                                                                                    FR = "Cal",
                                                                                    IT = "Cal",
                                                                                    KO = "Cal",
                                                                                    JA = "カル",
                                                                                    ZH = "卡爾"
                                                                                },
                                                                            ToolCribEnabled = true
                                                                        };

        /// <summary>
        /// Default for OUT_FOR_INSPECTION, flagged only with ToolCribEnabled, like the calibration
        /// and replacement-or-repair out-for defaults. Its abbreviation reads Ins in the six
        /// Latin-script languages, while InspectionOverdueDefault uses Insp; ordinal comparison
        /// treats the two as different text.
        /// </summary>
        public static readonly WcfStatusType OutForInspectionDefault = new WcfStatusType()
                                                                       {
                                                                           Id = (int)ToolState.OUT_FOR_INSPECTION,
                                                                           NameCommon = new WcfLocalizedString()
                                                                               {
                                                                                   ES = "Verificación",
                                                                                   PT = "Inspeção",
                                                                                   DE = "Inspektion",
                                                                                   EN = "Inspection",
                                                                                   FR = "Inspection",
                                                                                   IT = "Ispezione",
                                                                                   KO = "조사",
                                                                                   JA = "検査",
                                                                                   ZH = "檢查"
                                                                               },
                                                                           NameAbbreviation = new WcfLocalizedString()
                                                                               {
                                                                                   ES = "Ins",
                                                                                   PT = "Ins",
                                                                                   DE = "Ins",
                                                                                   EN = "Ins",
                                                                                   FR = "Ins",
                                                                                   IT = "Ins",
                                                                                   KO = "의",
                                                                                   JA = "での",
                                                                                   ZH = "在"
                                                                               },
                                                                           ToolCribEnabled = true
                                                                       };

        /// <summary>
        /// Default for OUT_FOR_REPLACE_OR_REPAIR, the third default that sets only ToolCribEnabled.
        /// Repl is shared by its six Latin-script abbreviations. As with every default, nothing is
        /// validated when it is built; IsValid and IsUnique run only when a caller invokes them.
        /// </summary>
        public static readonly WcfStatusType OutForReplaceOrRepairDefault = new WcfStatusType()
                                                                            {
                                                                                Id = (int)ToolState.OUT_FOR_REPLACE_OR_REPAIR,
                                                                                NameCommon = new WcfLocalizedString()
                                                                                    {
                                                                                        ES = "Reemplazo o reparación",
                                                                                        PT = "Substituição ou reparação",
                                                                                        DE = "Austauschen oder Reparatur",
                                                                                        EN = "Replacement or repair",
                                                                                        FR = "Remplacement ou réparation",
                                                                                        IT = "Sostituzione o riparazione",
                                                                                        KO = "교체 또는 수리",
                                                                                        JA = "交換または修理",
                                                                                        ZH = "更換或維修"
                                                                                    },
                                                                                NameAbbreviation = new WcfLocalizedString()
                                                                                    {
                                                                                        ES = "Repl",
                                                                                        PT = "Repl",
                                                                                        DE = "Repl",
                                                                                        EN = "Repl",
                                                                                        FR = "Repl",
                                                                                        IT = "Repl",
                                                                                        KO = "에서 인쇄 명령을 받을",
                                                                                        JA = "にBB",
                                                                                        ZH = "添加新抽屜"
                                                                                    },
                                                                                ToolCribEnabled = true
                                                                            };

        /// <summary>
        /// Default for REPAIR_REQUESTED, with IssuedWarning and GenerateAlert. Several of its
        /// languages share the abbreviation Repar., and its JA and ZH abbreviations match. IsUnique
        /// compares none of these, since it pairs each language only with the same language on
        /// another type.
        /// </summary>
        public static readonly WcfStatusType RepairRequestedDefault = new WcfStatusType()
                                                                      {
                                                                          Id = (int)ToolState.REPAIR_REQUESTED,
                                                                          NameCommon = new WcfLocalizedString()
                                                                              {
                                                                                  ES = "Se ha solicitado reparación",
                                                                                  PT = "Reparação solicitada",
                                                                                  DE = "Reparatur beantragt",
                                                                                  EN = "Repair requested",
                                                                                  FR = "Réparation demandée",
                                                                                  IT = "Riparazione richiesta",
                                                                                  KO = "필요한 수리",
                                                                                  JA = "必要な修理",
                                                                                  ZH = "要求修復"
                                                                              },
                                                                          NameAbbreviation = new WcfLocalizedString()
                                                                              {
                                                                                  ES = "Repar.",
                                                                                  PT = "Repar.",
                                                                                  DE = "Repar.",
                                                                                  EN = "Repair",
                                                                                  FR = "Repar.",
                                                                                  IT = "Riape.",
                                                                                  KO = "수리",
                                                                                  JA = "修理",
                                                                                  ZH = "修理"
                                                                              },
                                                                          IssuedWarning = true,
                                                                          GenerateAlert = true
                                                                      };

        /// <summary>
        /// Default for REPLACEMENT_REQUESTED, with IssuedWarning and GenerateAlert, and the last
        /// case that GetDefault maps. Its ES and PT abbreviations are both Solic, and its JA and ZH
        /// abbreviations are the same text, which IsUnique does not compare within one type. Static
        /// field initializers run before these fields are first read, so GetDefault sees this
        /// default even though it is declared after the method.
        /// </summary>
        public static readonly WcfStatusType ReplacementRequestedDefault = new WcfStatusType()
                                                                           {
                                                                               Id = (int)ToolState.REPLACEMENT_REQUESTED,
                                                                               NameCommon = new WcfLocalizedString()
                                                                                   {
                                                                                       ES = "Se ha solicitado reemplazo",
                                                                                       PT = "Substituição solicitada",
                                                                                       DE = "Ersatz beantragt",
                                                                                       EN = "Replacement requested",
                                                                                       FR = "Remplacement demandé",
                                                                                       IT = "Sostituzione richiesta",
                                                                                       KO = "대체 필요",
                                                                                       JA = "必须更换",
                                                                                       ZH = "必需更换"
                                                                                   },
                                                                               NameAbbreviation = new WcfLocalizedString()
                                                                                   {
                                                                                       ES = "Solic",
                                                                                       PT = "Solic",
                                                                                       DE = "Angef.",
                                                                                       EN = "Req",
                                                                                       FR = "Dema",
                                                                                       IT = "Richi",
                                                                                       KO = "요청",
                                                                                       JA = "要求",
                                                                                       ZH = "要求"
                                                                                   },
                                                                               IssuedWarning = true,
                                                                               GenerateAlert = true
                                                                           };
    }
}
