/*
 * Signs a user in to a remote account service, either through a modal login form or silently from
 * stored credentials, and then queries first-time and synchronisation status. The app key, app id
 * and language are put into static fields of SignInHelper.Struct and LanguageAdmin before requests
 * go out, and results come back through static fields of Public and SignInHelper.Struct, so every
 * call shares process-wide state. Each signed request fills a struct, hashes its sorted fields
 * together with the app key, posts the fields as form values and parses the JSON reply. Failures
 * are turned into false or numeric codes instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using SignInHelper;
using SignInHelper.Json;

namespace HMark.SignIn
{
	internal class LogIn
	{
		/// <summary>
		/// Returns true only when the dialog closes with OK. Every out value starts empty so it is
		/// defined on cancel or error, and phone is returned empty even on success.
		/// </summary>
		public static bool Signin(string language, Color backColor, out string accountNumber, out string userId, out string head_pic, out string phone, out string email, out string token, out string userName)
		{
			switch (language)
			{
				case "zh-cn":
					language = "zh-cn";
					break;
				case "zh-hant":
					language = "en_US";
					break;
				case "en-us":
					language = "en-us";
					break;
				case "ja-jp":
					language = "ja-jp";
					break;
				case "es-es":
					language = "es-es";
					break;
				case "it-it":
					language = "it-it";
					break;
			}
			// Only zh-cn is kept; every other input, including the codes handled above and unknown
			// ones, ends up as en_US. For example, "ja-jp" is first kept by the switch and then
			// becomes "en_US" here.
			language = ((language == "zh-cn") ? language : "en_US");
			accountNumber = string.Empty;
			userId = string.Empty;
			head_pic = string.Empty;
			phone = string.Empty;
			email = string.Empty;
			token = string.Empty;
			userName = string.Empty;
			bool result;
			try
			{
				// Configuration goes into shared statics before the dialog opens, since nothing is
				// passed to the form's constructor.
				SignInHelper.Struct.appKey = LogIn.appKey;
				SignInHelper.Struct.appId = LogIn.appId;
				SignInHelper.Struct.BackgroundColor = backColor;
				LanguageAdmin._DefaultLanguage = language;
				using (FormLogIn formLogIn = new FormLogIn())
				{
					formLogIn.StartPosition = FormStartPosition.CenterParent;
					if (formLogIn.ShowDialog() == DialogResult.OK)
					{
						// Results are read from the same statics that AutomaticLogon fills on
						// success.
						accountNumber = SignInHelper.Struct.accountNumber;
						userId = Public.userId;
						head_pic = Public.head_pic;
						token = Public.token;
						phone = "";
						userName = Public.userName;
						email = Public.email;
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure is shown to the user, logged and reported as false.
				MessageBox.Show(ex.Message);
				SimpleLog.Log(ex.Message);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Logs on without UI from the stored account and password. It returns false when either is
		/// missing, the account is neither an email nor a phone number, the password is outside 6
		/// to 16 characters, the server rejects it, or anything throws. On success it fills the
		/// user fields of Public and SignInHelper.Struct.accountNumber.
		/// </summary>
		public static bool AutomaticLogon()
		{
			bool result;
			try
			{
				string account = LanguageAdmin.Read("UserInfo", "AccountNumber", "");
				string password = LanguageAdmin.Read("UserInfo", "Password", "");
				if (!(account == "") && !(password == ""))
				{
					string value = "";
					SignInHelper.Struct.appKey = LogIn.appKey;
					SignInHelper.Struct.appId = LogIn.appId;
					// Tabs are stripped from the account and password before they are checked and
					// used.
					if (Public.IsEmail(account.Replace("\t", "")))
					{
						SignInHelper.Struct.SignInEmail signInEmail = default(SignInHelper.Struct.SignInEmail);
						signInEmail.phone = "";
						signInEmail.signature = "";
						signInEmail.requestType = "JSON";
						signInEmail.fun = "Login";
						signInEmail.appId = SignInHelper.Struct.appId;
						signInEmail.email = account.Replace("\t", "");
						signInEmail.accountType = "email";
						signInEmail.password = password.Replace("\t", "");
						// Length is checked after tab removal, so "abc\tdef" counts as 6
						// characters and passes.
						if (signInEmail.password.Length < 6 || signInEmail.password.Length > 16)
						{
							MessageBox.Show(MultiLingual.PublicLanguage._Plsbb);
							result = false;
						}
						else
						{
							// TLS 1.2 is set process-wide before the post.
							ServicePointManager.Expect100Continue = true;
							ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
							// The timestamp must be set before signing because it is part of the
							// signed content.
							signInEmail.timestamp = Public.GettimeStamp(DateTime.Now);
							// The sorted dictionary puts the signed entries in alphabetical order
							// by field name, whatever order reflection returns the fields in. The
							// still-empty signature field is left out and an appKey entry takes
							// its place, so the key goes into the hash. A null field value throws
							// here and ends in false.
							IDictionary<string, string> dictionary = new SortedDictionary<string, string>();
							foreach (FieldInfo fieldInfo in signInEmail.GetType().GetFields())
							{
								if (fieldInfo.Name == "signature")
								{
									dictionary.Add("appKey", SignInHelper.Struct.appKey);
								}
								else
								{
									dictionary.Add(fieldInfo.Name, fieldInfo.GetValue(signInEmail).ToString());
								}
							}
							// The hash is written back into the struct before the second loop, so
							// the posted form carries it.
							signInEmail.signature = Public.SHA(Public.GetSignContent(dictionary));
							NameValueCollection nameValueCollection = new NameValueCollection();
							// Every public field, signature included, is posted as a form value.
							foreach (FieldInfo fieldInfo in signInEmail.GetType().GetFields())
							{
								nameValueCollection.Add(fieldInfo.Name, fieldInfo.GetValue(signInEmail).ToString());
							}
							WebClient webClient = new WebClient();
							webClient.Headers.Add("Client-Type", LanguageAdmin.LanguageMappingTable(LanguageAdmin._DefaultLanguage));
							byte[] bytes = webClient.UploadValues(MultiLingual.Default.RegisterURL, "POST", nameValueCollection);
							value = Encoding.UTF8.GetString(bytes);
							RegistrationReturn1 registrationReturn = JsonConvert.DeserializeObject<RegistrationReturn1>(value);
							// Success is compared after lowercasing, so "True" and "true" both
							// pass.
							if (registrationReturn.Success.ToLower() == "true")
							{
								Public.userId = registrationReturn.data.userid;
								Public.head_pic = registrationReturn.data.head_pic;
								Public.token = registrationReturn.data.token;
								Public.phone = registrationReturn.data.phone;
								Public.email = registrationReturn.data.email;
								Public.userName = registrationReturn.data.username;
								SignInHelper.Struct.accountNumber = signInEmail.email;
								result = true;
							}
							else
							{
								// On rejection the account number is cleared and the server's
								// reason is shown.
								SignInHelper.Struct.accountNumber = string.Empty;
								MessageBox.Show(registrationReturn.Reason);
								result = false;
							}
						}
					}
					else
					{
						// Phone accounts go through the same signing and posting steps, with the
						// phone as identifier and accountType "mobile".
						if (Public.IsPhoneNumber(account.Replace("\t", "")))
						{
							SignInHelper.Struct.SignIn signIn = default(SignInHelper.Struct.SignIn);
							signIn.phone = account.Replace("\t", "");
							signIn.signature = "";
							signIn.requestType = "JSON";
							signIn.fun = "Login";
							signIn.appId = SignInHelper.Struct.appId;
							signIn.accountType = "mobile";
							signIn.password = password.Replace("\t", "");
							if (signIn.password.Length < 6 || signIn.password.Length > 16)
							{
								MessageBox.Show(MultiLingual.PublicLanguage._Plsbb);
								result = false;
							}
							else
							{
								signIn.timestamp = Public.GettimeStamp(DateTime.Now);
								IDictionary<string, string> dictionary = new SortedDictionary<string, string>();
								foreach (FieldInfo fieldInfo in signIn.GetType().GetFields())
								{
									if (fieldInfo.Name == "signature")
									{
										dictionary.Add("appKey", SignInHelper.Struct.appKey);
									}
									else
									{
										dictionary.Add(fieldInfo.Name, fieldInfo.GetValue(signIn).ToString());
									}
								}
								signIn.signature = Public.SHA(Public.GetSignContent(dictionary));
								NameValueCollection nameValueCollection = new NameValueCollection();
								foreach (FieldInfo fieldInfo in signIn.GetType().GetFields())
								{
									nameValueCollection.Add(fieldInfo.Name, fieldInfo.GetValue(signIn).ToString());
								}
								WebClient webClient = new WebClient();
								ServicePointManager.Expect100Continue = true;
								ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
								webClient.Headers.Add("Client-Type", LanguageAdmin.LanguageMappingTable(LanguageAdmin._DefaultLanguage));
								byte[] bytes = webClient.UploadValues(MultiLingual.Default.RegisterURL, "POST", nameValueCollection);
								value = Encoding.UTF8.GetString(bytes);
								RegistrationReturn1 registrationReturn = JsonConvert.DeserializeObject<RegistrationReturn1>(value);
								if (registrationReturn.Success.ToLower() == "true")
								{
									Public.userId = registrationReturn.data.userid;
									Public.head_pic = registrationReturn.data.head_pic;
									Public.token = registrationReturn.data.token;
									Public.phone = registrationReturn.data.phone;
									Public.email = registrationReturn.data.email;
									Public.userName = registrationReturn.data.username;
									SignInHelper.Struct.accountNumber = signIn.phone;
									// Only this path fetches the profile, which may replace
									// userName with the nickname.
									LogIn.GetUserInfo();
									result = true;
								}
								else
								{
									MessageBox.Show(registrationReturn.Reason);
									result = false;
								}
							}
						}
						else
						{
							// Accounts that are neither an email nor a phone number fail without a
							// message.
							result = false;
						}
					}
				}
				else
				{
					result = false;
				}
			}
			catch
			{
				// Any exception, such as a network or JSON failure, is swallowed and reported as
				// false.
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Fetches the user profile with the same signing scheme and, when the reply succeeds with
		/// a non-empty nickname, stores that nickname in Public.userName. It needs Public.userId
		/// and the SignInHelper.Struct values already set, and it swallows every error so a failed
		/// lookup never changes the login result.
		/// </summary>
		private static void GetUserInfo()
		{
			try
			{
				SignInHelper.Struct.GetUserInfo getUserInfo = default(SignInHelper.Struct.GetUserInfo);
				string registerURL = MultiLingual.Default.RegisterURL;
				ServicePointManager.Expect100Continue = true;
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
				getUserInfo.fun = "user.profile";
				getUserInfo.requestType = "JSON";
				getUserInfo.appId = SignInHelper.Struct.appId;
				getUserInfo.timestamp = Public.GettimeStamp(DateTime.Now);
				getUserInfo.userId = Public.userId;
				SortedDictionary<string, string> sortedDictionary = new SortedDictionary<string, string>();
				foreach (FieldInfo fieldInfo in getUserInfo.GetType().GetFields())
				{
					if (fieldInfo.Name == "signature")
					{
						sortedDictionary.Add("appKey", SignInHelper.Struct.appKey);
					}
					else
					{
						sortedDictionary.Add(fieldInfo.Name, fieldInfo.GetValue(getUserInfo).ToString());
					}
				}
				getUserInfo.signature = Public.SHA(Public.GetSignContent(sortedDictionary));
				NameValueCollection nameValueCollection = new NameValueCollection();
				foreach (FieldInfo fieldInfo in getUserInfo.GetType().GetFields())
				{
					nameValueCollection.Add(fieldInfo.Name, fieldInfo.GetValue(getUserInfo).ToString());
				}
				byte[] bytes = new WebClient().UploadValues(registerURL, "POST", nameValueCollection);
				string text = Encoding.UTF8.GetString(bytes);
				RegistrationReturn1 registrationReturn = JsonConvert.DeserializeObject<RegistrationReturn1>(text);
				if (registrationReturn.Success.ToLower() == "true")
				{
					string nickname = registrationReturn.data.nickname;
					if (!string.IsNullOrEmpty(nickname))
					{
						Public.userName = nickname;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns -1 when the request or parsing throws, 1 when the reply is not code 200 with
		/// data.code "10005", and otherwise the result of Synchronous (0, 2 or 3). The appId comes
		/// from SignInHelper.Struct, which Signin and AutomaticLogon fill.
		/// </summary>
		public static int FirstTime(string token, string userId)
		{
			int result;
			try
			{
				WebClient webClient = new WebClient();
				webClient.Headers.Add("Client-Type", "en_US");
				webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
				webClient.Headers.Add("Auth-Token", token);
				NameValueCollection nameValueCollection = new NameValueCollection();
				nameValueCollection["timestamp"] = Public.GettimeStamp(DateTime.Now);
				nameValueCollection["fun"] = "first_time";
				nameValueCollection["appId"] = SignInHelper.Struct.appId;
				nameValueCollection["userid"] = userId;
				byte[] bytes = webClient.UploadValues(MultiLingual.Default.FirstTime, "POST", nameValueCollection);
				// Each doubled byte-order-mark pair is removed before parsing; a single mark is
				// left in place.
				string text = Encoding.UTF8.GetString(bytes).Replace("\ufeff\ufeff", "");
				StructFirstTime structFirstTime = JsonConvert.DeserializeObject<StructFirstTime>(text);
				// A reply without data makes this throw, which ends in -1.
				if (structFirstTime.code == 200 && structFirstTime.data.code == "10005")
				{
					result = LogIn.Synchronous(token, userId);
				}
				else
				{
					result = 1;
				}
			}
			catch (Exception)
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Posts the same form fields as FirstTime, with the token in the Auth-Token header, to the
		/// synchronisation URL. It returns 0 for code 200 with data.code "10021", 2 for any other
		/// reply and 3 when anything throws, so its values never overlap the -1 and 1 of FirstTime.
		/// </summary>
		public static int Synchronous(string token, string userId)
		{
			int result;
			try
			{
				WebClient webClient = new WebClient();
				webClient.Headers.Add("Client-Type", "en_US");
				webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
				webClient.Headers.Add("Auth-Token", token);
				NameValueCollection nameValueCollection = new NameValueCollection();
				nameValueCollection["timestamp"] = Public.GettimeStamp(DateTime.Now);
				nameValueCollection["fun"] = "first_time";
				nameValueCollection["appId"] = SignInHelper.Struct.appId;
				nameValueCollection["userid"] = userId;
				byte[] bytes = webClient.UploadValues(MultiLingual.Default.Synchronous, "POST", nameValueCollection);
				string text = Encoding.UTF8.GetString(bytes).Replace("\ufeff\ufeff", "");
				StructFirstTime structFirstTime = JsonConvert.DeserializeObject<StructFirstTime>(text);
				if (structFirstTime.code == 200 && structFirstTime.data.code == "10021")
				{
					result = 0;
				}
				else
				{
					result = 2;
				}
			}
			catch (Exception)
			{
				result = 3;
			}
			return result;
		}

		/// <summary>
		/// Copied into SignInHelper.Struct by Signin and AutomaticLogon, and used in every request
		/// signature.
		/// </summary>
		public static string appKey = "YOUR_APP_KEY";

		public static string appId = "YOUR_APP_ID";
	}
}
