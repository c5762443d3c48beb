/*
 * Shows a message box when a needed amount reaches a fixed threshold and the game settings still
 * allow it, and its cancel button turns the message off in those settings for later calls. The
 * localized texts are resolved once, on the first call that passes the threshold.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


    public class CommMsg {

        static string sys_comm_dao_no_cost = "sys_comm_dao_no_cost";
        static string sys_comm_no_msg = "sys_comm_no_msg";
        static string sys_box_ok = "sys_box_ok";
        
        static bool s_initedWord = false;
        static System.Action bff;

        /// <summary>
        /// Swaps each key for its localized text; the static flag keeps a second call from passing
        /// already translated text back in as a key.
        /// </summary>
        static void m_initWord() {
            if(s_initedWord) {
                return;
            }
            s_initedWord = true;
            sys_comm_dao_no_cost = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_comm_dao_no_cost);
            sys_comm_no_msg = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_comm_no_msg);
            sys_box_ok = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_box_ok);
        }

        public static void NoDaoCost(XNumber need) {
            XNumber min = new XNumber(1f,19);
            if(need < min) {
                return;
            }
            m_initWord();
            GameSettingConfig cfg = Game.Setting;
            if(cfg != null) {
                if(!cfg.BShowNoDaoMsg) {
                    return;
                }
            }
            UIMessageBox box = UIMessageBox.Message(sys_comm_dao_no_cost);
            box.CancelButtonText = sys_comm_no_msg;
            box.OnCancelClickAction = delegate () {
                Game.Setting.BShowNoDaoMsg = false;
            };
        }
    }
