/*
 * Builds the organizational structure export as JSON, writes it to a fixed file and returns the
 * same text. Execute picks a filter configuration in this order: the registered config service,
 * then a newly created service that it registers, then a built-in default. It then deserializes
 * the selected element ids and calls FetchFile until the shared _factory reports no more cached
 * work. FetchFile filters the selected elements down to org units, navigates from them to roles
 * and transitions, and builds types keyed by stereotype. It then builds the units, roles and
 * transitions. One stereotype-to-type dictionary is shared by the unit and role passes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Util;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.OrgStructure
{
	internal class BpConOrgUnitExport : BpConExport
	{
		/// <summary>
		/// Folder name passed to Utils.CreateDirectory, which supplies the directory that holds the
		/// export file.
		/// </summary>
		private const string DIRECTORY = "InnovatorBpandaOrg";

		/// <summary>
		/// Name of the export file; each run replaces its contents.
		/// </summary>
		private const string FILE = "InnovatorBpandaOrg.json";

		internal BpConOrgUnitExport(ShowResultCallback cb, ElementFactory factory, IDependencyService dep)
			: base(cb, factory, dep)
		{
		}

		/// <summary>
		/// Triggers the organizational structure export
		/// </summary>
		/// <param name="json">The JSON string</param>
		/// <returns>The serialized export result JSON string</returns>
		public string Execute(string json)
		{
			// In translation mode an error is reported through the callback and an empty string is
			// returned, so no export file is written.
			if (SOLNONEX.Innovator.Util.ModelLogin.InTranslation)
			{
				_showResultCb(new ImportResult(ImportStatus.ERROR, NlsBpandaConnector.ErrorDisplayLanguage));
				return string.Empty;
			}
			// Clears the shared factory before anything is read from it, so the HasCached loop
			// below starts from an empty cache.
			_factory.Clear();
			var config = Dep.GetDependency<IConfigService>()?.Org;
			if (config == null)
			{
				// Runs only when no config service is registered. If creation succeeds, the
				// service is registered as a singleton and later exports reuse it. If it returns
				// null, nothing is registered and the default below is built again on every call.
				var configService = ConfigService.CreateConfigService(Dep.GetDependency<Services.Innovator.IInnovatorService>());
				if (configService != null)
				{
					config = configService.Org;
					Dep.RegisterSingleton<IConfigService>(configService);
				}
			}
			if (config == null)
			{
				// Default mapping: units are BROrgUnit elements and roles are BRRole elements.
				// Parents come from DirectParentsInHierarchy. Transitions are outgoing
				// BRResourceNamedRel relationships, and their SourceResource and TargetResource
				// give the endpoints. People are read as their EAddress attribute.
				config = new ConfigOrgStructure
				{
					OrgUnit = new ConfigFilterElement
					{
						ListType =
						[
							new ConfigType
							{
								TypeName = "BROrgUnit"
							}
						]
					},
					OrgUnitParent = new ConfigFilterRelationship
					{
						ListRelationship =
						[
							new ConfigRelationship
							{
								View = "DirectParentsInHierarchy"
							}
						]
					},
					OrgUnitRole = new ConfigFilterRelationship
					{
						ListRelationship =
						[
							new ConfigRelationship
							{
								View = "RoleAssignments"
							}
						]
					},
					OrgUnitTransition = new ConfigFilterRelationship
					{
						ListRelationship =
						[
							new ConfigRelationship
							{
								View = "Outgoing",
								FilterType = new ConfigType
								{
									TypeName = "BRResourceNamedRel"
								}
							}
						]
					},
					OrgUnitName = new ConfigProperty
					{
						Attribute = "Name"
					},
					OrgUnitDescription = new ConfigProperty
					{
						Text = "Description"
					},
					OrgUnitIsExternal = new ConfigProperty
					{
						Attribute = "IsExternal"
					},
					OrgUnitResponsible = new ConfigProperty
					{
						Attribute = "EAddress",
						Relationship = new ConfigRelationship
						{
							View = "ResponsiblePerson"
						}
					},
					OrgUnitDeputy = new ConfigProperty
					{
						Attribute = "EAddress",
						Relationship = new ConfigRelationship
						{
							View = "DeputyPerson"
						}
					},
					OrgUnitMember = new ConfigProperty
					{
						Attribute = "EAddress",
						Relationship = new ConfigRelationship
						{
							View = "MemberRelationship",
							Next = new ConfigRelationship
							{
								View = "TargetResource"
							}
						}
					},
					Role = new ConfigFilterElement
					{
						ListType =
						[
							new ConfigType
							{
								TypeName = "BRRole"
							}
						]
					},
					RoleDescription = new ConfigProperty
					{
						Text = "Description"
					},
					RoleIsExternal = new ConfigProperty
					{
						Attribute = "IsExternal"
					},
					RoleName = new ConfigProperty
					{
						Attribute = "Name"
					},
					RoleUser = new ConfigProperty
					{
						Attribute = "EAddress",
						Relationship = new ConfigRelationship
						{
							View = "PotentialPerson",
							Next = new ConfigRelationship
							{
								View = "SourceResource"
							}
						}
					},
					TransitionSource = new ConfigFilterRelationship
					{
						ListRelationship =
						[
							new ConfigRelationship
							{
								View = "SourceResource"
							}
						]
					},
					TransitionTarget = new ConfigFilterRelationship
					{
						ListRelationship =
						[
							new ConfigRelationship
							{
								View = "TargetResource"
							}
						]
					},
					TransitionName = new ConfigProperty
					{
						Attribute = "Name"
					},
					TransitionReverseName = new ConfigProperty
					{
						Attribute = "ReverseName"
					}
				};
			}
			// FetchFile reads listId?.Ids, so a null deserialization result still reaches
			// GetElements, with a null id list.
			var selected = JsonHelper.Deserialize<SelectedElements>(json);
			OrgStructure response;
			// Each pass rebuilds the whole structure from scratch. Only the result of the last
			// pass, made once HasCached is false, is serialized.
			do
			{
				response = FetchFile(selected, config);
			} while (_factory.HasCached());
			var result = JsonHelper.Serialize(response);
			var path2 = Path.Combine(Utils.CreateDirectory(DIRECTORY), FILE);
			// The old file is deleted first, and an IOException is ignored. WriteAllText
			// overwrites an existing file anyway, so an ignored failure here does not stop the
			// write.
			if (File.Exists(path2))
			{
				try
				{
					File.Delete(path2);
				}
				catch (IOException)
				{
				}
			}
			File.WriteAllText(path2, result);
			return result;
		}

		/// <summary>
		/// Collects the organizational structure
		/// </summary>
		/// <param name="listId">The list of id of the selected elements</param>
		/// <param name="config">The configuration for the organizational structure</param>
		/// <returns>The organizational structure</returns>
		private OrgStructure FetchFile(SelectedElements listId, ConfigOrgStructure config)
		{
			var orgStructure = new OrgStructure();
			var listSelectedElement = _factory.GetElements(listId?.Ids);
			var listOrgUnit = config.OrgUnit.Filter(_factory, listSelectedElement);
			// Roles are the ones reached from the units plus the selected elements themselves.
			// They are deduplicated and then passed through the role filter, so selected elements
			// that are not roles drop out.
			var listRole = Navigate(listOrgUnit, config.OrgUnitRole);
			listRole.AddRange(listSelectedElement);
			listRole = [.. listRole.Distinct()];
			listRole = config.Role.Filter(_factory, listRole);
			
			var listTransition = Navigate(listOrgUnit, config.OrgUnitTransition);
			// Navigation can yield the same relationship twice or null entries, and both are
			// removed before the transition pass.
			listTransition = [.. listTransition.Distinct().Where(x => x != null)];
			// A type's title is the DisplayTypeForIA value of the first element met with that
			// stereotype.
			var typeConfig = new ConfigProperty
			{
				Attribute = "DisplayTypeForIA"
			};
			// Shared by both passes. A stereotype already registered from a unit is skipped in the
			// role pass, so it never reaches ListRoleType. A role with that stereotype then gets
			// the unit type's id.
			var dict_orgUnitType = new Dictionary<MMStereotype, ElementType>();
			foreach (var x in listOrgUnit)
			{
				var stereotype = _factory.GetElement<MMStereotype>(x);
				if (stereotype != null && !dict_orgUnitType.ContainsKey(stereotype))
				{
					string typeId = GetId(stereotype);
					if (!string.IsNullOrEmpty(typeId))
					{
						var newType = new ElementType(typeId)
						{
							Title = typeConfig.GetLocalizedString(x, _factory)
						};
						dict_orgUnitType[stereotype] = newType;
						// Two different stereotypes can yield the same id, and this check keeps
						// ListType free of duplicate ids.
						if (!orgStructure.ListType.Exists(x => Equals(typeId, x.Id)))
						{
							orgStructure.ListType.Add(newType);
						}
					}
				}
			}
			foreach (var x in listRole)
			{
				var stereotype = _factory.GetElement<MMStereotype>(x);
				if (stereotype != null && !dict_orgUnitType.ContainsKey(stereotype))
				{
					string typeId = GetId(stereotype);
					if (!string.IsNullOrEmpty(typeId))
					{
						var newType = new ElementType(typeId)
						{
							Title = typeConfig.GetLocalizedString(x, _factory)
						};
						dict_orgUnitType[stereotype] = newType;
						if (!orgStructure.ListRoleType.Exists(x => Equals(typeId, x.Id)))
						{
							orgStructure.ListRoleType.Add(newType);
						}
					}
				}
			}
			// Ids for units and roles are "_" followed by the UUID attribute. For example, UUID
			// "abc" gives "_abc".
			var uuidConfig = new ConfigProperty
			{
				ListConcatenate =
				[
					new ConfigProperty
					{
						Constant = "_"
					},
					new ConfigProperty
					{
						Attribute = "UUID"
					}
				]
			};
			var dict_orgUnit = new Dictionary<ELElement, OrgUnit>();
			foreach (var orgUnit in listOrgUnit)
			{
				var listOrgUnitElement = new List<ELElement>
				{
					orgUnit
				};
				var newOrgUnit = new OrgUnit(uuidConfig.GetProperty(orgUnit, _factory))
				{
					Title = config.OrgUnitName?.GetLocalizedString(orgUnit, _factory),
					IsExternal = Equals(config.OrgUnitIsExternal?.GetProperty(orgUnit, _factory), TRUE)
				};
				var desc = config.OrgUnitDescription?.GetLocalizedFormattedText(orgUnit, _factory);
				// The formatted description is added first, then its plain-text form as a second
				// entry when GetPlain returns one.
				if (desc != null)
				{
					newOrgUnit.ListDescription.Add(desc);
					var plainText = desc.GetPlain();
					if (plainText != null)
					{
						newOrgUnit.ListDescription.Add(plainText);
					}
				}
				var listCurrent = new List<ELElement>
				{
					orgUnit
				};
				// The parent is the first parent that is itself an exported unit and is not the
				// unit itself. Otherwise ParentId stays null and the unit is exported at top
				// level.
				var listParent = Navigate(listCurrent, config.OrgUnitParent);
				if (listParent.Any())
				{
					var parent = listParent.FirstOrDefault(x => listOrgUnit.Contains(x) && !Equals(x, orgUnit));
					if (parent != null)
					{
						newOrgUnit.ParentId = GetId(parent);
					}
				}
				var stereotype = _factory.GetElement<MMStereotype>(orgUnit);
				if (stereotype != null && dict_orgUnitType.ContainsKey(stereotype))
				{
					newOrgUnit.Type = dict_orgUnitType[stereotype].Id;
				}
				// These three properties are read without a null check, so the configuration must
				// define them. Each address is trimmed of surrounding whitespace.
				newOrgUnit.ListResponsible = 
					[.. config.OrgUnitResponsible.GetMultipleProperty(orgUnit, _factory).Select(x => x.Trim())];
				newOrgUnit.ListDeputy = 
					[.. config.OrgUnitDeputy.GetMultipleProperty(orgUnit, _factory).Select(x => x.Trim())];
				newOrgUnit.ListMember = 
					[.. config.OrgUnitMember.GetMultipleProperty(orgUnit, _factory).Select(x => x.Trim())];
				// Role ids are collected in navigation order, and empty ids and repeats are
				// skipped.
				newOrgUnit.ListRole.Clear();
				foreach (var role in Navigate(listOrgUnitElement, config.OrgUnitRole))
				{
					string roleId = GetId(role);
					if (!string.IsNullOrEmpty(roleId) && !newOrgUnit.ListRole.Contains(roleId))
					{
						newOrgUnit.ListRole.Add(roleId);
					}
				}
				orgStructure.ListUnit.Add(newOrgUnit);
				// Maps each source element to its exported unit, so the transition pass can check
				// both endpoints.
				dict_orgUnit[orgUnit] = newOrgUnit;
			}
			
			foreach (var role in listRole)
			{
				var newRole = new OrgRole(uuidConfig.GetProperty(role, _factory))
				{
					Title = config.RoleName?.GetLocalizedString(role, _factory),
					IsExternal = Equals(config.RoleIsExternal?.GetProperty(role, _factory), TRUE)
				};
				var desc = config.RoleDescription?.GetLocalizedFormattedText(role, _factory);
				if (desc != null)
				{
					newRole.ListDescription.Add(desc);
					var plainText = desc.GetPlain();
					if (plainText != null)
					{
						newRole.ListDescription.Add(plainText);
					}
				}
				var stereotype = _factory.GetElement<MMStereotype>(role);
				if (stereotype != null && dict_orgUnitType.ContainsKey(stereotype))
				{
					newRole.Type = dict_orgUnitType[stereotype].Id;
				}
				newRole.ListUser.Clear();
				// The property value replaces the list outright, so the Clear call above has no
				// effect on the result.
				newRole.ListUser = 
					[.. config.RoleUser.GetMultipleProperty(role, _factory).Select(x => x.Trim())];
				orgStructure.ListRole.Add(newRole);
			}
			
			// Only the first source and the first target are used. A transition is exported only
			// when both are exported units; all others are skipped without a message.
			foreach (var transition in listTransition)
			{
				var listTransitionElement = new List<ELElement>
				{
					transition
				};
				var listSource = Navigate(listTransitionElement, config.TransitionSource);
				if (listSource.Any())
				{
					var source = listSource.FirstOrDefault();
					if (source != null && dict_orgUnit.ContainsKey(source))
					{
						var listTarget = Navigate(listTransitionElement, config.TransitionTarget);
						if (listTarget.Any())
						{
							var target = listTarget.FirstOrDefault();
							if (target != null && dict_orgUnit.ContainsKey(target))
							{
								string transitionId = GetId(transition);
								string sourceId = GetId(source);
								string targetId = GetId(target);
								var newTransition = new OrgTransition
								{
									Id = transitionId,
									NameFromSource = config.TransitionName?.GetLocalizedString(transition, _factory),
									NameToSource = config.TransitionReverseName?.GetLocalizedString(transition, _factory),
									Bidirectional = false,
									ListMember =
									[
										new OrgTransitionMember
										{
											Source = sourceId,
											Target = targetId
										}
									]
								};
								orgStructure.ListTransition.Add(newTransition);
							}
						}
					}
				}
			}
			return orgStructure;
		}
	}
}
