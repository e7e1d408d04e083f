using System;
using _TALLEMEX.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.Internal;

namespace _TALLEMEX.ConsoleApp.Migrations
{
    [DbContext(typeof(ContatoDatabaseContext))]
    [Migration("20190510144749_initial")]
    public class initial : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "Contatos",
                columns: table => new
                {
                    CodigoUsuario = table.Column<int>(nullable: false),
                    CodigoDestinatario = table.Column<int>(nullable: false),
                    ApelidoPessoa = table.Column<string>(nullable: true),
                    Bloqueado = table.Column<bool>(nullable: false),
                    CargoPessoa = table.Column<string>(nullable: true),
                    CartaoCor = table.Column<string>(nullable: true),
                    CelularUsuario = table.Column<string>(nullable: true),
                    CodigoConvidado = table.Column<int>(nullable: false),
                    EmailUsuario = table.Column<string>(nullable: true),
                    Img = table.Column<string>(nullable: true),
                    NomeFantasia = table.Column<string>(nullable: true),
                    NomePessoa = table.Column<string>(nullable: true),
                    TelefoneUsuario = table.Column<string>(nullable: true),
                    TipoConvidado = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Contatos", x => new { x.CodigoUsuario, x.CodigoDestinatario });
                });

            migrationBuilder.CreateTable(
                name: "Mensagens",
                columns: table => new
                {
                    IdMensagem = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CodigoDestinatario = table.Column<int>(nullable: false),
                    CodigoUsuario = table.Column<int>(nullable: false),
                    DataEnvio = table.Column<DateTime>(nullable: false),
                    IsSender = table.Column<bool>(nullable: false),
                    Lida = table.Column<bool>(nullable: false),
                    Status = table.Column<string>(nullable: true),
                    Texto = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Mensagens", x => x.IdMensagem);
                    table.ForeignKey(
                        name: "FK_Mensagens_Contatos_CodigoUsuario_CodigoDestinatario",
                        columns: x => new { x.CodigoUsuario, x.CodigoDestinatario },
                        principalTable: "Contatos",
                        principalColumns: new[] { "CodigoUsuario", "CodigoDestinatario" },
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_Mensagens_CodigoUsuario_CodigoDestinatario",
                table: "Mensagens",
                columns: new[] { "CodigoUsuario", "CodigoDestinatario" });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Mensagens");

            migrationBuilder.DropTable(
                name: "Contatos");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "2.1.8-servicing-32085");

            modelBuilder.Entity("_TALLEMEX.Models.Contato", b =>
                {
                    b.Property<int>("CodigoUsuario");

                    b.Property<int>("CodigoDestinatario");

                    b.Property<string>("ApelidoPessoa");

                    b.Property<bool>("Bloqueado");

                    b.Property<string>("CargoPessoa");

                    b.Property<string>("CartaoCor");

                    b.Property<string>("CelularUsuario");

                    b.Property<int>("CodigoConvidado");

                    b.Property<string>("EmailUsuario");

                    b.Property<string>("Img");

                    b.Property<string>("NomeFantasia");

                    b.Property<string>("NomePessoa");

                    b.Property<string>("TelefoneUsuario");

                    b.Property<string>("TipoConvidado");

                    b.HasKey("CodigoUsuario", "CodigoDestinatario");

                    b.ToTable("Contatos");
                });

            modelBuilder.Entity("_TALLEMEX.Models.Mensagem", b =>
                {
                    b.Property<int>("IdMensagem")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("CodigoDestinatario");

                    b.Property<int>("CodigoUsuario");

                    b.Property<DateTime>("DataEnvio");

                    b.Property<bool>("IsSender");

                    b.Property<bool>("Lida");

                    b.Property<string>("Status");

                    b.Property<string>("Texto");

                    b.HasKey("IdMensagem");

                    b.HasIndex("CodigoUsuario", "CodigoDestinatario");

                    b.ToTable("Mensagens");
                });

            modelBuilder.Entity("_TALLEMEX.Models.Mensagem", b =>
                {
                    b.HasOne("_TALLEMEX.Models.Contato", "Contato")
                        .WithMany("Mensagens")
                        .HasForeignKey("CodigoUsuario", "CodigoDestinatario")
                        .OnDelete(DeleteBehavior.Cascade);
                });
        }
    }
}
