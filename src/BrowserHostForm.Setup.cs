using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;
using Mapster;
// ReSharper disable ArgumentsStyleLiteral
// ReSharper disable RedundantBoolCompare
// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable TooWideLocalVariableScope
// ReSharper disable LocalizableElement
// ReSharper disable PossibleNullReferenceException
// ReSharper disable InconsistentNaming
// ReSharper disable CommentTypo
// ReSharper disable StringLiteralTypo
// ReSharper disable FunctionNeverReturns
// ReSharper disable IdentifierTypo
// ReSharper disable RedundantExtendsListEntry
// ReSharper disable InvalidXmlDocComment
// ReSharper disable MergeCastWithTypeCheck
// ReSharper disable ForCanBeConvertedToForeach
// ReSharper disable UseIndexFromEndExpression
// ReSharper disable ObjectCreationAsStatement
// ReSharper disable UnusedType.Global
// ReSharper disable RedundantCast
// ReSharper disable ReturnTypeCanBeEnumerable.Global
// ReSharper disable UnusedMember.Global
// ReSharper disable RedundantOverridenMember
// ReSharper disable FunctionRecursiveOnAllPaths
// ReSharper disable ConditionIsAlwaysTrueOrFalse
// ReSharper disable BuiltInTypeReferenceStyle.Global
// ReSharper disable HeuristicUnreachableCode
// ReSharper disable SuspiciousTypeConversion.Global
// ReSharper disable EmptyNamespace
// ReSharper disable UnreachableCode
// ReSharper disable IdentifierTypo.Local
// ReSharper disable ReturnTypeCanBeEnumerable.Local
// ReSharper disable InvalidXmlDocComment.Local
// ReSharper disable UseDeconstruction
// ReSharper disable UnusedMethodReturnValue.Global
// ReSharper disable TooWideLocalVariableScope.Local
// ReSharper disable UnusedVariable
// ReSharper disable PossibleUnintendedReferenceComparison
// ReSharper disable EmptyGeneralCatchClause
// ReSharper disable MethodHasAsyncOverload
// ReSharper disable LoopVariableIsNeverChangedInsideLoop
// ReSharper disable RedundantOverriddenMember
// ReSharper disable OptionalParameterHierarchyMismatch
// ReSharper disable SwitchStatementHandlesSomeKnownEnumValuesWithDefault
// ReSharper disable LoopCanBeConvertedToQuery
// ReSharper disable RedundantJumpStatement
// ReSharper disable RedundantLambdaSignatureParentheses
// ReSharper disable ConditionalTernaryEqualBranch
// ReSharper disable ForCanBeConvertedToForeach.Local
// ReSharper disable BuiltInTypeReferenceStyle.Local
// ReSharper disable RedundantCatchClause
// ReSharper disable JoinDeclarationAndInitializer
// ReSharper disable RedundantComparisonWithNull
// ReSharper disable AccessToModifiedClosure
// ReSharper disable RedundantCast.Local
// ReSharper disable ReturnTypeCanBeEnumerable.Global
// ReSharper disable VariableCanBeNotNullable.Local
// ReSharper disable VariableCanBeReplacedWithMethodCall.Global
// ReSharper disable ParameterTypeCanBeEnumerable.Local
// ReSharper disable RedundantStringFormatCall
// ReSharper disable RedundantBoolCompare
// ReSharper disable RedundantVerbatimStringPrefix
// ReSharper disable EmptyElseBlock
// ReSharper disable ForCanBeConvertedToForeach
// ReSharper disable RedundantAssignment
// ReSharper disable RedundantJumpStatement
// ReSharper disable ConvertToAutoPropertyWhenPossible
// ReSharper disable EmptyBlock
// ReSharper disable ParameterTypeCanBeEnumerable.Local
// ReSharper disable MergeSequentialPatterns
// ReSharper disable RedundantToListCall
// ReSharper disable UnusedParameter.Local
// ReSharper disable EmptyGeneralCatchClause
// ReSharper disable StrictEqualityExpressionWithBoxedType
// ReSharper disable ReplaceWithOfType.Global
// ReSharper disable ConstantConditionalAccessQualifier
// ReSharper disable UnusedType.Local
// ReSharper disable ConstantNullCoalescingCondition
// ReSharper disable PossibleMultipleEnumeration
// ReSharper disable RedundantCommaInArrayInitializer

namespace Obsalin
{
	public partial class BrowserHostForm:FrmWithCallBack
	{
		public async Task SetDataList(bool CallFromRefresh = false)
		{
			try
			{
				var res = await Hk.GetSDLists();
				if(res.Success is false) return;
				var res1 = await Hk.GetMyStockLists();
				if(res1.Success is false) return;
				var myStockLists = res1.Data;
				var lists = new List<string>{ };
				// Start and SetupForm both fill the tree: each fill replaces the last one
				SaveToList.Nodes.Clear();
				foreach (var i in res.Data)
				{
					var node = new TreeNode
					{
						Text = string.Format("{0}({1})" ,i.Groupname ,i.EntityData?.Count ?? 0)
					};
					if (i.EntityData != null)
					{
						lists = myStockLists == null ? null : myStockLists.Select(o => o.StockCode).ToList();
						foreach (var j in i.EntityData)
						{
							var node2 = new TreeNode
							{
								Text = j.Name + "(" + j.StockCode + ")",
								Name = j.StockCode,
								BackColor = lists != null && lists.Contains(j.StockCode) ? Color.Green : default
							};
							node.Nodes.Add(node2);
						}

					}

					SaveToList.Nodes.Add(node);
				}
			}
			catch (Exception e)
			{
#if DEBUG
				AddLog(e.ToString(), "BrowserHostForm SetDataList");
#endif
			}
		}
		async void SetupForm(Account account, dynamic frmMenu)
		{
			try
			{
				Account = account;
				FrmMenu = frmMenu;
				var res = await Hk.GetExtractorCode();
				if(res.Success is false) return;
				foreach (var item in res.Data)
				{
					Category.Items.Add(item.Extractorname);
				}
				await SetDataList();
			
			}
			catch (Exception e)
			{
#if DEBUG
				AddLog(e.ToString(), "BrowserHostForm SetupForm");
#endif
			}
		}
		public async void Start()
		{
			var stage = 0;
			try
			{
				stage = 1;
				await SetDataList();
				stage = 2;
				for (var i = 0; i < 10000 / 100; i++)
				{
					if (Browser != null) break;
					await Task.Delay(100);
				}

				stage = 3;
				await Browser.InitBrowser();
			}
			catch (Exception e)
			{
				AddLog(string.Format(Module1.SERT("{0}:{1}", 589222205), stage, e.Message), Module1.SERT("", 862860567), true);
			}
		}
	}
}
