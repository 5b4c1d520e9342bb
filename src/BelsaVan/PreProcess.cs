using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Text;

namespace BelsaVan{
    /// <summary>
    /// Turns scenario text into script text: lines starting with a multi-byte character become
    /// [SetMessage] tags, and the other lines pass through as script.
    /// </summary>
    public class PreProcess{
        public static string Parse(string input){
            string convertedScript = "";
            bool isMessage = false;
            string owedNewlines = "";
            
            // Splits only on '\n'. The '\r' of CRLF input is removed per line further down.
            foreach(string line in input.Split( new char[]{ '\n' } )){
                // 行末の\r文字を削除
                string convertedLine = Regex.Replace(line, "\r", "");
                
                // 行コメントを削除
                convertedLine = Regex.Replace(convertedLine, @"//.*$", "");
                
                // The test runs on the raw line. A message line is taken again from the raw line
                // with only its \r removed, so a message keeps any "//" text.
                if(CheckTwoByte(line)){
                    // lineに入っている"を\"にエスケープ処理
                    convertedLine = Regex.Replace(line.Replace("\r", ""), "\"", "\\\"");
                    
                    // メッセージ用に書き換える
                    if(isMessage){
                        // A following message line continues the open message. It is joined with
                        // an [r] tag, and one more newline is owed for when the message closes.
                        convertedScript += "[r]"+convertedLine;
                        // Counts the source lines the message used, so closing it emits the same
                        // number of newlines and later lines keep their line count.
                        owedNewlines += "\n";
                    }else{
                        
                        // 「話者：メッセージ」の形式
                        if(line.IndexOf("：") != -1){
                            
                            // Splits on the first full-width colon only, so the message keeps any
                            // later colon. Both parts come from the escaped line.
                            string[] speakerAndMessage = convertedLine.Split( new char[]{ '：' }, 2 );
                            // For example, "A：hi" gives [SetMessage speaker=A message="hi.
                            convertedScript += "[SetMessage speaker="+speakerAndMessage[0]+" message=\"" +speakerAndMessage[1];
                            owedNewlines = "\n";
                            isMessage = true;
                            
                        }else{
                            convertedScript += "[SetMessage message=\""+convertedLine;
                            owedNewlines = "\n";
                            isMessage = true;
                        }
                    }
                }else{
                    
                    // The first non-message line closes the open message string and tag, then adds
                    // the owed newlines. A message still open at end of input is closed after the
                    // loop.
                    if(isMessage){
                        convertedScript += "\"]"+owedNewlines;
                        isMessage = false;
                        owedNewlines = "";
                    }
                    
                    // A leading * is doubled. For example, "*start" becomes "**start".
                    convertedLine = Regex.Replace(convertedLine,@"^\*","**");
                    // An @ line becomes a bracketed tag. For example, "@cm" becomes "[cm]".
                    convertedLine = Regex.Replace(convertedLine,@"^@(.*)","[$1]");
                    
                    convertedScript += convertedLine+"\n";
                }
            }
            
            if(isMessage){
                convertedScript += "\"]"+owedNewlines;
            }
            
            return convertedScript;
        }
        
        //入力の文字が全角かどうかを判定します
		static bool CheckTwoByte(string s) {
			//入力された文字列の長さを取得する
			int len = s.Length;
			
			// An empty line counts as not multi-byte, so it ends any open message.
			if(len > 0) {
				string firstChar = s.Substring(0, 1);
				// Only the first character is checked. It counts as multi-byte when its UTF-8
				// encoding takes more than one byte, so any non-ASCII start, including accented
				// Latin, starts a message.
				int byteCount = System.Text.Encoding.GetEncoding("utf-8").GetByteCount(firstChar);
				
				if(byteCount == 1) {
					return false; //半角
				}
				return true; //全角
			}
			return false;
        }
    }
}
